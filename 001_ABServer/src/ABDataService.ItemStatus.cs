/*
 * Serves the item-related service endpoints: bills of material, stock balances, HSN info,
 * suggested items, pending job cards, out-of-stock status for items, groups and brands, and
 * shipping data for bulk logistic updates. Most read methods follow one path: they start from an
 * UnknownError result, resolve the request context with APIExtendedData.GetExtendedData, build an
 * SQL condition fragment, run a named query through DataAccess.GetData or raw SQL through
 * FABDataService.GetMisc, and return the first table as JSON. A non-blank errorStr becomes
 * UnknownError with that message, an empty dataset becomes NoRows, and any exception is logged and
 * returned as UnknownError prefixed with the endpoint name. Update methods first check
 * subscription expiry, then queue one SetDataInfo per input row and hand the whole list to
 * DataAccess.SetData in a single call. Condition fragments use val(x & '') when
 * offlineparameters.isMDBDataModeforService() is true and ifnull(x, 0) otherwise.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using ABGeneral;
using MySql.Data.MySqlClient;
using System.Windows.Forms;
using System.Web;
using System.Security.Cryptography;
using Newtonsoft.Json;
using RestSharp;
using System.Net.Mail;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
		/// <summary>
		/// Passes the id straight to FABDataService. There is no context lookup or exception
		/// handling at this level, unlike most methods here.
		/// </summary>
		public ABServiceRetObject Display_BillOfMaterial(string id)
        {
			return FABDataService.Display_BillOfMaterial(id);
		}
		
        /// <summary>
        /// Forwards every argument unchanged to FABDataService.Get_BillOfMaterial and returns its
        /// result as is.
        /// </summary>
        public ABServiceRetObject Get_BillOfMaterial(string master_id, double finish_qty, string location_id, string warehouse_id, string vid, string as_on, string party_id, AbMenuMaster vtype)
        {
			return FABDataService.Get_BillOfMaterial(master_id, finish_qty, location_id, warehouse_id, vid, as_on, party_id, vtype);
		}
		
        public ABServiceRetObject SaveUpdate_BillOfMaterial(bool is_new_mode, AbIBillOfMaterial bill_of_material)
        {
			// abResult is handed to GetExtendedData and returned when that call yields null, so
			// whatever status it holds at that point reaches the caller.
			ABServiceRetObject abResult = new ABServiceRetObject(APIReturnCode.UnknownError, "Error");
			try
            {
				APIExtendedData extendedData = APIExtendedData.GetExtendedData(abResult, false, "");
				if (extendedData == null)
					return abResult;
				
				// The form name is fixed to FormName_Display_Bill_Of_Materials whatever the caller
				// is, and is passed along with the resolved context and the new/update flag.
				return FABDataService.SaveUpdate_BillOfMaterial(extendedData, AbMenuMaster.FormName_Display_Bill_Of_Materials, is_new_mode, bill_of_material);
			}
            catch(Exception ex)
            {
				ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
				return new ABServiceRetObject(APIReturnCode.UnknownError, "API: SaveUpdate_BillOfMaterial"+ Environment.NewLine + ex.Message.ToString());
			}
		}

        /// <summary>
        /// Returns stock balance rows for the caller's enterprise and company. A branch or
        /// warehouse filter is added only when the company setup allows it and the id is a real
        /// Guid.
        /// </summary>
        public ABServiceRetObject GetItemBalanceForList(string branch_id, string warehouse_id)
        {
            // Null ids are turned into empty strings before they are parsed with ABConvert.ToGuid
            // below.
            if (branch_id == null)
                branch_id = "";
            if (warehouse_id == null)
                warehouse_id = "";
            ABServiceRetObject abResult = new ABServiceRetObject(APIReturnCode.UnknownError, "Error");
			try
            {
				APIExtendedData extendedData = APIExtendedData.GetExtendedData(abResult, false, "");
				if (extendedData == null)
					return abResult;
	
				string errorStr = string.Empty;
                string replaceQuery = "";
                CompanyGeneralInfo generalInfo = ServerStatic.GetCompanyGeneralSetup(extendedData);
                // The branch clause is added only when the company is multi-location and branch_id
                // parses to a non-empty Guid. The raw branch_id text, not the parsed Guid, is what
                // goes into the clause. In a single-location company, a valid branch_id is ignored
                // and balances for every branch come back.
                if (generalInfo.is_multi_location && ABConvert.ToGuid(branch_id) != Guid.Empty)
                    replaceQuery += " and et_stock_balance.branch_id = '" + branch_id + "'";
                CompanyInventoryInfo inventoryInfo = ServerStatic.GetCompanyInventorySetup(extendedData);
                // Same rule for warehouses: unless manage_warehouse_option is MultipleWarehouse, a
                // supplied warehouse_id adds no clause.
                if (inventoryInfo.manage_warehouse_option == ABWarehouseOption.MultipleWarehouse && ABConvert.ToGuid(warehouse_id) != Guid.Empty)
                    replaceQuery += " and et_stock_balance.warehouse_id = '" + warehouse_id + "'";

				// Enterprise and company are bound as Guid parameters, and replaceQuery is spliced
				// into the query text. With neither filter active it is an empty string, so the
				// named query runs unfiltered by location.
				DataSet ds = DataAccess.GetData(extendedData, DatabaseType.Online, DataAccess.GetQuerySubType.GetItemBalanceForList, out errorStr, 
                    new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id), 
                    new QueryParamML(ParamTypeML.Guid, extendedData.company_id),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, replaceQuery)
                );
				// The error string is checked before the dataset, so a failed query reports its
				// message rather than NoRows.
				if (!string.IsNullOrWhiteSpace(errorStr))
					return new ABServiceRetObject(APIReturnCode.UnknownError, errorStr);
				
				if (ABConvert.IsEmptyDataSet(ds))
					return new ABServiceRetObject(APIReturnCode.NoRows, "No Record Found");
	
				// Only the first table of the dataset is serialised to JSON. Any further tables
				// the query returns are dropped.
				abResult.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
				
				return AbGeneralFunction.ReturnOK(abResult);
			}
            catch(Exception ex)
            {
				ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
				return new ABServiceRetObject(APIReturnCode.UnknownError, "API: GetItemBalanceForList"+ Environment.NewLine + ex.Message.ToString());
			}
		}

        /// <summary>
        /// Lists HSN records scoped only by the caller's enterprise and company. No other filter is
        /// applied.
        /// </summary>
        public ABServiceRetObject GetAllHSNInfo()
        {
            ABServiceRetObject abResult = new ABServiceRetObject(APIReturnCode.UnknownError, "Error");
            try
            {
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(abResult, false, "");
                if (extendedData == null)
                    return abResult;

                string errorStr = string.Empty;
                DataSet ds = DataAccess.GetData(extendedData, DatabaseType.Online, DataAccess.GetQuerySubType.GetAllHSNInfo, out errorStr,
                    new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, extendedData.company_id)
                );
                if (!string.IsNullOrWhiteSpace(errorStr))
                    return new ABServiceRetObject(APIReturnCode.UnknownError, errorStr);

                if (ABConvert.IsEmptyDataSet(ds))
                    return new ABServiceRetObject(APIReturnCode.NoRows, "No Record Found");

                abResult.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);

                return AbGeneralFunction.ReturnOK(abResult);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnknownError, "API: GetAllHSNInfo" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns the items mapped as suggestions for one item, ordered by name.
        /// </summary>
        public ABServiceRetObject GetSuggestedItemList(string item_id)
        {
            // Only null is rejected, and it is rejected before the context lookup. An empty or
            // malformed id goes on to ABConvert.ToGuid.
            if (item_id == null)
                return new ABServiceRetObject(APIReturnCode.InvalidInpuData, "Invalid Input: item_id");
            ABServiceRetObject abResult = new ABServiceRetObject(APIReturnCode.UnknownError, "Error");
            try
            {
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(abResult, false, "");
                if (extendedData == null)
                    return abResult;

                string errorStr = string.Empty;
               
                // The raw query matches map_common rows where id1 is the parsed item id and id2 is
                // the suggested item. mapping_type is compared with the enum's numeric value via
                // GetHashCode. Because the join to mst_item is a left join, a mapping whose item
                // row is missing still returns its id, with a null name and code.
                DataSet ds = FABDataService.GetMisc(extendedData, "select m.id2 as id, mst_item.name, mst_item.code " +
                    " from map_common m " +
                    " left outer join mst_item on mst_item.id = m.id2 " +
                    " where m.enterprise_id = '" + extendedData.enterprise_id + "' and m.company_id = '" + extendedData.company_id + "'" +
                    " and m.mapping_type = " + ABMappingType.SuggestedItem.GetHashCode() +
                    " and id1 = '" + ABConvert.ToGuid(item_id) + "'" +
                    " order by name", DatabaseType.Online, out errorStr, true);

                if (!string.IsNullOrWhiteSpace(errorStr))
                    return new ABServiceRetObject(APIReturnCode.UnknownError, errorStr);

                if (ABConvert.IsEmptyDataSet(ds))
                    return new ABServiceRetObject(APIReturnCode.NoRows, "");

                abResult.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);

                return AbGeneralFunction.ReturnOK(abResult);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnknownError, "API: GetSuggestedItemList" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Lists job cards that can still be picked for the voucher type. voucher_id is the voucher
        /// being edited, so the job card it already uses stays in the list.
        /// </summary>
        public ABServiceRetObject FillPendingJobcard(AbMenuMaster vtype, string location_id, string voucher_id)
        {
            ABServiceRetObject abResult = new ABServiceRetObject(APIReturnCode.UnknownError, "Error");
            try
            {
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(abResult, false, "");
                if (extendedData == null)
                    return abResult;

                string errorStr = string.Empty;
                string condition = "";
                // The branch clause is added only when location_id passes IsValidGUID. Otherwise
                // job cards from all branches are returned.
                if (AbValidateData.IsValidGUID(location_id))
                    condition += " and j.branch_id = '" + location_id + "'";

                // For job invoices, a job card is excluded if any tr_invoice of this vtype other
                // than voucher_id already references it. Only closed job cards remain. Example:
                // while invoice V is being edited, its own job card is still offered because V's
                // row is skipped by the id <> check.
                if (vtype == AbMenuMaster.FormName_JobInvoice)
                {
                    condition += " and j.id not in " +
                        " (select jobcard_id from tr_invoice where vtype = " + vtype.GetHashCode() +
                        " and jobcard_id is not null and id <> '" + ABConvert.ToGuid(voucher_id) + "')";

                    // In MDB mode, j.closed & '' turns a null into an empty string and val() then
                    // yields 0. The ifnull branch gives the same result on other databases, so
                    // null counts as not closed in both.
                    if (offlineparameters.isMDBDataModeforService())
                        condition += " and val(j.closed & '') = 1 ";
                    else
                        condition += " and ifnull(j.closed, 0) = 1 ";
                }
                else
                {
                    // For any other vtype, a job card qualifies if no tr_invoice of this vtype
                    // references it, or if it appears in tr_jobcard_material under this vtype for
                    // voucher_id. The closed flag is not checked on this path.
                    condition += " and (" +
                        " j.id not in (select jobcard_id from tr_invoice where vtype = " + vtype.GetHashCode() + " and jobcard_id is not null)" +
                        " OR j.id in " +
                        " (select jobcard_id from tr_jobcard_material where vtype = " + vtype.GetHashCode() +
                        " and id = '" + ABConvert.ToGuid(voucher_id) + "')" +
                        " ) ";
                }

                // The assembled condition is spliced into the named FillPendingJobcard query,
                // after the enterprise and company Guid parameters.
                DataSet ds = DataAccess.GetData(extendedData, DatabaseType.Online, DataAccess.GetQuerySubType.FillPendingJobcard, out errorStr,
                    new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, extendedData.company_id),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, condition)
                );
                if (!string.IsNullOrWhiteSpace(errorStr))
                    return new ABServiceRetObject(APIReturnCode.UnknownError, errorStr);

                if (ABConvert.IsEmptyDataSet(ds))
                    return new ABServiceRetObject(APIReturnCode.NoRows, "No Record Found");

                abResult.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);

                return AbGeneralFunction.ReturnOK(abResult);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnknownError, "API: FillPendingJobcard" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Lists items filtered by group, brand and out-of-stock flag. status 0 means in stock
        /// only, 1 means out of stock only, and any other value applies no status filter.
        /// </summary>
        public ABServiceRetObject GetItemStatus(string group_ids, string brand_ids, int status)
        {
            // Null group or brand lists are rejected, but an empty or blank string is accepted and
            // means no filter on that dimension.
            if (group_ids == null)
                return new ABServiceRetObject(APIReturnCode.InvalidInpuData, "Invalid Data: group_ids");
            if (brand_ids == null)
                return new ABServiceRetObject(APIReturnCode.InvalidInpuData, "Invalid Data: brand_ids");

            ABServiceRetObject abResult = new ABServiceRetObject(APIReturnCode.UnknownError, "Error");
            try
            {
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(abResult, false, "");
                if (extendedData == null)
                    return abResult;

                string errorStr = string.Empty;
                string condition = string.Empty;
                if (!string.IsNullOrWhiteSpace(group_ids))
                {
                    // Selected groups are expanded with GetRecursiveIDs so that items in
                    // descendant groups match too. The returned string goes into in (...)
                    // unchanged, whereas brand ids are first normalised by ToQuotedGuidList.
                    string groups_id = FABReportService.GetRecursiveIDs(extendedData, AbMasterListType.Group, group_ids);
                    condition += " and g.id in (" + groups_id + ")";
                }

                if (!string.IsNullOrWhiteSpace(brand_ids))
                    condition += " and b.id in (" + ToQuotedGuidList(brand_ids) + ")";

                // A null out_of_stock is treated as 0 in both dialects, so items that never had
                // the flag set count as in stock.
                if (offlineparameters.isMDBDataModeforService())
                {
                    if (status == 0)
                        condition += " and val(i.out_of_stock & '') = 0 ";
                    else if (status == 1)
                        condition += " and val(i.out_of_stock & '') = 1 ";
                }
                else
                {
                    if (status == 0)
                        condition += " and ifnull(i.out_of_stock, 0) = 0 ";
                    else if (status == 1)
                        condition += " and ifnull(i.out_of_stock, 0) = 1 ";
                }

                // Parameter order follows the other status queries: enterprise, company, then the
                // spliced condition.
                QueryParamML[] parameters = new QueryParamML[] 
                {
                    new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, extendedData.company_id),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, condition)
                };

                DataSet ds = DataAccess.GetData(extendedData, DatabaseType.Online, DataAccess.GetQuerySubType.GetItemStatus, out errorStr, parameters);

                if (!string.IsNullOrWhiteSpace(errorStr))
                    return new ABServiceRetObject(APIReturnCode.UnknownError, errorStr);

                if (ABConvert.IsEmptyDataSet(ds))
                    return new ABServiceRetObject(APIReturnCode.NoRows, "No Record Found");

                abResult.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);

                return AbGeneralFunction.ReturnOK(abResult);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnknownError, "API: GetItemStatus" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Lists item groups by out-of-stock flag, using the same 0/1/other status rule as
        /// GetItemStatus, applied to column g.out_of_stock.
        /// </summary>
        public ABServiceRetObject GetItemGroupStatus(int status)
        {
            ABServiceRetObject abResult = new ABServiceRetObject(APIReturnCode.UnknownError, "Error");
            try
            {
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(abResult, false, "");
                if (extendedData == null)
                    return abResult;

                string errorStr = string.Empty;
                string condition = string.Empty;
                // Same dialect switch as in GetItemStatus. A null flag counts as 0.
                if (offlineparameters.isMDBDataModeforService())
                {
                    if (status == 0)
                        condition += " and val(g.out_of_stock & '') = 0 ";
                    else if (status == 1)
                        condition += " and val(g.out_of_stock & '') = 1 ";
                }
                else
                {
                    if (status == 0)
                        condition += " and ifnull(g.out_of_stock, 0) = 0 ";
                    else if (status == 1)
                        condition += " and ifnull(g.out_of_stock, 0) = 1 ";
                }

                QueryParamML[] parameters = new QueryParamML[] 
                {
                    new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, extendedData.company_id),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, condition)
                };

                DataSet ds = DataAccess.GetData(extendedData, DatabaseType.Online, DataAccess.GetQuerySubType.GetItemGroupStatus, out errorStr, parameters);

                if (!string.IsNullOrWhiteSpace(errorStr))
                    return new ABServiceRetObject(APIReturnCode.UnknownError, errorStr);

                if (ABConvert.IsEmptyDataSet(ds))
                    return new ABServiceRetObject(APIReturnCode.NoRows, "No Record Found");

                abResult.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);

                return AbGeneralFunction.ReturnOK(abResult);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnknownError, "API: GetItemGroupStatus" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Lists brands by out-of-stock flag, using the same status rule, on b.out_of_stock.
        /// </summary>
        public ABServiceRetObject GetItemBrandStatus(int status)
        {
            ABServiceRetObject abResult = new ABServiceRetObject(APIReturnCode.UnknownError, "Error");
            try
            {
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(abResult, false, "");
                if (extendedData == null)
                    return abResult;

                string errorStr = string.Empty;
                string condition = string.Empty;
                // Same dialect switch. A status other than 0 or 1 leaves condition empty and
                // returns every brand.
                if (offlineparameters.isMDBDataModeforService())
                {
                    if (status == 0)
                        condition += " and val(b.out_of_stock & '') = 0 ";
                    else if (status == 1)
                        condition += " and val(b.out_of_stock & '') = 1 ";
                }
                else
                {
                    if (status == 0)
                        condition += " and ifnull(b.out_of_stock, 0) = 0 ";
                    else if (status == 1)
                        condition += " and ifnull(b.out_of_stock, 0) = 1 ";
                }

                QueryParamML[] parameters = new QueryParamML[] 
                {
                    new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, extendedData.company_id),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, condition)
                };

                DataSet ds = DataAccess.GetData(extendedData, DatabaseType.Online, DataAccess.GetQuerySubType.GetItemBrandStatus, out errorStr, parameters);

                if (!string.IsNullOrWhiteSpace(errorStr))
                    return new ABServiceRetObject(APIReturnCode.UnknownError, errorStr);

                if (ABConvert.IsEmptyDataSet(ds))
                    return new ABServiceRetObject(APIReturnCode.NoRows, "No Record Found");

                abResult.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);

                return AbGeneralFunction.ReturnOK(abResult);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnknownError, "API: GetItemBrandStatus" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Writes status and HSN for each submitted group and all of its descendant groups, as one
        /// batch.
        /// </summary>
        public ABServiceRetObject UpdateItemGroupStatus(List<AbGroupStatus> lstStatus)
        {
            // Only a null list is rejected. An empty list reaches SetData with no queued
            // statements.
            if(lstStatus == null)
                return new ABServiceRetObject(APIReturnCode.InvalidInpuData, "Invalid Input : lstStatus");

            ABServiceRetObject abResult = new ABServiceRetObject(APIReturnCode.UnknownError, "Error");
            try
            {
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(abResult, false, "");
                if (extendedData == null)
                    return abResult;

                // Subscription expiry is checked after the context lookup and before any statement
                // is queued, so an expired company writes nothing.
                if (FABDataService.IsSubscriptionExpired(extendedData))
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");

                List<SetDataInfo> setDataInfoList = new List<SetDataInfo>();
                // Each entry expands its id with GetRecursiveIDs and splices the result into the
                // update. The one status and hsn_id are applied to the group and to every
                // descendant. If two entries overlap, the later statement in the list is queued
                // after the earlier one.
                foreach(AbGroupStatus grp in lstStatus)
                {
                    string groups_id = FABReportService.GetRecursiveIDs(extendedData, AbMasterListType.Group, grp.id);
                    setDataInfoList.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdateItemGroupStatus,
                        new QueryParamML(ParamTypeML.ReplaceInQuery, groups_id),
                        new QueryParamML(ParamTypeML.Int, grp.status),
                        new QueryParamML(ParamTypeML.Guid, grp.hsn_id)
                    ));
                }

                // The whole list goes to SetData in one call, and its result object is returned
                // unchanged.
                return DataAccess.SetData(extendedData, setDataInfoList);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnknownError, "API: UpdateItemGroupStatus" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Writes status, prices, stock level, HSN, markup and template links for each item row, in
        /// one batch.
        /// </summary>
        public ABServiceRetObject UpdateItemStatus(List<AbItemStatus> lstStatus)
        {
            if (lstStatus == null)
                return new ABServiceRetObject(APIReturnCode.InvalidInpuData, "Invalid Input : lstStatus");

            ABServiceRetObject abResult = new ABServiceRetObject(APIReturnCode.UnknownError, "Error");
            try
            {
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(abResult, false, "");
                if (extendedData == null)
                    return abResult;

                if (FABDataService.IsSubscriptionExpired(extendedData))
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");

                List<SetDataInfo> setDataInfoList = new List<SetDataInfo>();
                foreach (AbItemStatus item in lstStatus)
                {
                    // The parameters are unnamed, so this order (id, status, rate, mrp, misc1,
                    // min_level, hsn_id, markup_percentage and the three template ids) is what
                    // lines them up with the UpdateItemStatus query. Keep both in step when adding
                    // a field.
                    setDataInfoList.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdateItemStatus,
                        new QueryParamML(ParamTypeML.Guid, item.id),
                        new QueryParamML(ParamTypeML.Int, item.status),
                        new QueryParamML(ParamTypeML.Decimal, item.rate),
                        new QueryParamML(ParamTypeML.Decimal, item.mrp),
                        new QueryParamML(ParamTypeML.Decimal, item.misc1),
                        new QueryParamML(ParamTypeML.Decimal, item.min_level),
                        new QueryParamML(ParamTypeML.Guid, item.hsn_id),
                        new QueryParamML(ParamTypeML.Decimal, item.markup_percentage),
                        new QueryParamML(ParamTypeML.Guid, item.specification_template_id),
                        new QueryParamML(ParamTypeML.Guid, item.free_template_id),
                        new QueryParamML(ParamTypeML.Guid, item.suggested_template_id)
                    ));
                }

                return DataAccess.SetData(extendedData, setDataInfoList);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnknownError, "API: UpdateItemStatus" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Writes the out-of-stock status for each brand row, in one batch.
        /// </summary>
        public ABServiceRetObject UpdateItemBrandStatus(List<AbBrandStatus> lstStatus)
        {
            if (lstStatus == null)
                return new ABServiceRetObject(APIReturnCode.InvalidInpuData, "Invalid Input : lstStatus");

            ABServiceRetObject abResult = new ABServiceRetObject(APIReturnCode.UnknownError, "Error");
            try
            {
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(abResult, false, "");
                if (extendedData == null)
                    return abResult;

                if (FABDataService.IsSubscriptionExpired(extendedData))
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");

                List<SetDataInfo> setDataInfoList = new List<SetDataInfo>();
                foreach (AbBrandStatus grp in lstStatus)
                {
                    // Unlike groups, brands are not expanded recursively. Each entry updates just
                    // its own id.
                    setDataInfoList.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdateItemBrandStatus,
                        new QueryParamML(ParamTypeML.Guid, grp.id),
                        new QueryParamML(ParamTypeML.Int, grp.status)
                    ));
                }

                return DataAccess.SetData(extendedData, setDataInfoList);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnknownError, "API: UpdateItemBrandStatus" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Lists job cards in a date range, optionally limited to locations.
        /// </summary>
        public ABServiceRetObject GetPendingJobcardForClosed(string from_date, string to_date, string location_ids)
        {
            // Null inputs are reported as UnknownError, not InvalidInpuData as in the other
            // methods.
            if (from_date == null)
                return new ABServiceRetObject(APIReturnCode.UnknownError, "Invalid Input: from_date");
            if (to_date == null)
                return new ABServiceRetObject(APIReturnCode.UnknownError, "Invalid Input: to_date");
            if (location_ids == null)
                return new ABServiceRetObject(APIReturnCode.UnknownError, "Invalid Input: location_ids");

            ABServiceRetObject abResult = new ABServiceRetObject(APIReturnCode.UnknownError, "Error");

            try
            {
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(abResult, false, "");
                if (extendedData == null)
                    return abResult;

                if (FABDataService.IsSubscriptionExpired(extendedData))
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");

                string condition = "";
                // A blank location_ids adds no clause, so every location is included. Otherwise
                // the comma list is rebuilt as quoted Guids before it is spliced in.
                if (!string.IsNullOrWhiteSpace(location_ids))
                {
                    location_ids = ToQuotedGuidList(location_ids);
                    condition += " and j.branch_id in (" + location_ids + ") ";
                }

                string errorStr = "";
                // The date strings are passed as Date parameters unchanged. Any parsing is left to
                // the data layer.
                DataSet ds = DataAccess.GetData(extendedData, DatabaseType.Online, DataAccess.GetQuerySubType.GetPendingJobcardForClosed, out errorStr,
                    new QueryParamML(ParamTypeML.Guid, extendedData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, extendedData.company_id),
                    new QueryParamML(ParamTypeML.Date, from_date),
                    new QueryParamML(ParamTypeML.Date, to_date),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, condition)
                );

                // A query error is reported with its message, separately from an empty result.
                if (!string.IsNullOrWhiteSpace(errorStr))
                    return new ABServiceRetObject(APIReturnCode.UnknownError, errorStr);

                // Emptiness is tested with IsNotValidDataSet here, and the NoRows result carries
                // an empty message.
                if (AbValidateData.IsNotValidDataSet(ds))
                    return new ABServiceRetObject(APIReturnCode.NoRows, "");

                abResult.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);

                return AbGeneralFunction.ReturnOK(abResult);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnknownError, "API: GetPendingJobcardForClosed" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns shipping, e-way bill and e-invoice fields for vouchers of one type in a date
        /// range, ordered by date and number.
        /// </summary>
        public ABServiceRetObject GetLogisticBulkUpdateData(AbMenuMaster VType, string from_date, string to_date, string location_id)
        {
            // Only FormName_Default is rejected. Every other value goes to GetTableName to pick
            // the source table.
            if (VType == AbMenuMaster.FormName_Default)
                return new ABServiceRetObject(APIReturnCode.UnknownError, "Invalid Input: VType");

            ABServiceRetObject abResult = new ABServiceRetObject(APIReturnCode.UnknownError, "Error");
            string errorStr = "";

            try
            {
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(abResult, false, "");
                if (extendedData == null)
                    return abResult;

                if (FABDataService.IsSubscriptionExpired(extendedData))
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");

                // The source table is chosen from VType, and the query below runs against that
                // table.
                string table_name = FABUtilityService.GetTableName(VType, false);

                // The bounds are moved to the start and end of their days and then formatted as
                // yyyy-MM-dd, so the time part never reaches the query. The range is an inclusive
                // comparison of vdate against those two date strings.
                DateTime fromDate = ABConvert.ToDateTime_DayStart(ABConvert.ToDateTimeFromString(from_date, ""));
                DateTime toDate = ABConvert.ToDateTime_DayEnd(ABConvert.ToDateTimeFromString(to_date, ""));
                string from_date_str = fromDate.ToString("yyyy-MM-dd");
                string to_date_str = toDate.ToString("yyyy-MM-dd");

                string condition = "";
                // A blank location_id means all branches. A value may hold several comma-separated
                // ids, which ToQuotedGuidList normalises.
                if (!string.IsNullOrWhiteSpace(location_id))
                {
                    location_id = ToQuotedGuidList(location_id);
                    condition += " and i.branch_id in (" + location_id + ")";
                }

                // Only tr_invoice joins the destination location through to_location_id. For any
                // other table the join uses branch_id, so to_location_name there repeats
                // location_name.
                string toLocCol = "to_location_id";
                if (table_name != "tr_invoice")
                    toLocCol = "branch_id";

                // Every join is a left join, so a voucher with no party, transporter or GSP
                // response row is still listed, with those columns null. Rows are scoped by
                // enterprise, company, the numeric vtype, the date range and the location clause.
                string query = "select i.id, mst_location.name as location_name, i.vno, i.vdate, i.shipping_tracking_no, i.shipping_date, i.shipping_charges, " +
                    " i.vehicle_no, i.document_through, i.udf1, i.udf2, i.udf3, i.udf4, i.udf5, i.party_gst_no, mst_party.name as party_name, mst_to_location.name as to_location_name, " +
                    " gsp.Irn, gsp.AckNo, gsp.AckDt, gsp.SignedQRCode, i.eway_bill_no, i.eway_bill_date, i.eway_valid_upto, i.shipping_company_id, mst_transporter.name as shipping_company_name " +
                    " from " + table_name + " i " +
                    " left outer join mst_location on mst_location.id = i.branch_id " +
                    " left outer join mst_location mst_to_location on mst_to_location.id = i." + toLocCol + " " +
                    " left outer join mst_party on mst_party.id = i.party_id " +
                    " left outer join mst_transporter on mst_transporter.id = i.shipping_company_id " +
                    " left outer join tr_invoice_gsp_response gsp on gsp.bill_id = i.id " +
                    " where i.enterprise_id = '" + extendedData.enterprise_id + "' and i.company_id = '" + extendedData.company_id + "' " +
                    " and i.vtype = " + VType.GetHashCode() + " and i.vdate >= '" + from_date_str + "' and i.vdate <= '" + to_date_str + "'" + condition +
                    " order by i.vdate, i.vno ";

                // The query text is run through GetMisc with its final flag set to true, and
                // errors come back in errorStr.
                DataSet ds = FABDataService.GetMisc(extendedData, query, DatabaseType.Online, out errorStr, true);

                // A failed query returns its error message. An empty result comes back as NoRows
                // with an empty message.
                if (!string.IsNullOrWhiteSpace(errorStr))
                    return new ABServiceRetObject(APIReturnCode.UnknownError, errorStr);

                if (AbValidateData.IsNotValidDataSet(ds))
                    return new ABServiceRetObject(APIReturnCode.NoRows, "");

                abResult.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);

                return AbGeneralFunction.ReturnOK(abResult);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnknownError, "API: GetLogisticBulkUpdateData" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Rebuilds a comma-separated id list as quoted Guids for use in an SQL in (...) clause.
        /// Example: "a, 'b'" is split into "a" and " 'b'", spaces and single quotes are trimmed,
        /// each piece is parsed with ABConvert.ToGuid, and the result is '&lt;a&gt;','&lt;b&gt;'.
        /// Every piece, including an empty one from a trailing comma, produces an entry. A null
        /// argument throws at Split, so the callers here pass it only non-blank strings.
        /// </summary>
        private static string ToQuotedGuidList(string ids)
        {
            return string.Join(",", ids.Split(',')
                .Select(s => "'" + ABConvert.ToGuid(s.Trim().Trim('\'').Trim()) + "'"));
        }
    }
}
