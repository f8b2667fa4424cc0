/*
 * Lists document lines that are still open for force-closing, records force-close quantities
 * against chosen lines, reapplies miscellaneous billing rates to invoices, and exposes estimate,
 * order and salesman lookups. GetDocumentPendingForClose and UpdateForceCloseQty both turn a
 * LinkageOption into a current and a parent document type through ABConvertBusiness. The first
 * uses the pair to read candidate lines, and the second stamps them on every row it writes. Most
 * methods first resolve the caller's extended data, which carries the enterprise, company and
 * user. They return the prepared Error result if that fails, and log any exception before turning
 * it into an Error result that names the method.
 */
using ABGeneral;
using static ABServer.DataAccess;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;

namespace ABServer
{
    partial class ABDataService
    {
        #region Common

        /// <summary>
        /// Returns the pending lines of the parent document for the given linkage as a JSON table,
        /// optionally limited to a date range and to locations. The parent document type picks the
        /// query, and the current and parent types, the dates and a location filter are passed to
        /// it.
        /// </summary>
        public ABServiceRetObject GetDocumentPendingForClose(LinkageOption linkage_option, string from_date, string to_date, string location_ids)
        {
            if (linkage_option == LinkageOption.None)  { return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : linkage_option"); }
            // qt stays None unless the switch below recognises the parent type; for example, a
            // linkage whose parent is AbDO uses the same order force-close query as AbOrder.
            GetQuerySubType qt = GetQuerySubType.None;
            AbMenuMaster vtype = ABConvertBusiness.GetCurrentDocumentForLinkage(linkage_option);
            AbMenuMaster parent = ABConvertBusiness.GetParentDocumentForLinkage(linkage_option);
            switch (parent)
            {
                case AbMenuMaster.AbEstimate: qt = GetQuerySubType.GetLinkageEstimateForceClose; break;
                case AbMenuMaster.AbRequisition: qt = GetQuerySubType.GetLinkageRequisitionForceClose; break;
                case AbMenuMaster.AbOrder:
                case AbMenuMaster.AbDO: qt = GetQuerySubType.GetLinkageOrderForceClose; break;
                case AbMenuMaster.AbPurchaseReceipt:
                case AbMenuMaster.AbDispatch:
                case AbMenuMaster.AbPOS:
                case AbMenuMaster.AbFuel: qt = GetQuerySubType.GetLinkageDispatchForceClose; break;
                case AbMenuMaster.AbInvoice:
                case AbMenuMaster.AbMGRequisition:
                case AbMenuMaster.AbMGDispatch:
                case AbMenuMaster.AbFuelIssue: qt = GetQuerySubType.GetLinkageInvoiceForceClose; break;
                case AbMenuMaster.AbBranchIssue:
                case AbMenuMaster.AbRetailBranchIssue: qt = GetQuerySubType.GetLinkageInterBranchIssueForceClose; break;
                case AbMenuMaster.AbPOSOrder: qt = GetQuerySubType.GetLinkagePOSOrderForceClose; break;
                case AbMenuMaster.AbProductionOrderMaterial:
                case AbMenuMaster.AbProductionFloorMaterial: qt = GetQuerySubType.GetLinkageProductionFloorMaterialForceClose; break;
                case AbMenuMaster.AbPurchaseOrderMaterial: qt = GetQuerySubType.GetLinkageMaterialForceClose; break;
                case AbMenuMaster.AbJobWorkIssue:
                case AbMenuMaster.AbJobWorkReceive: qt = GetQuerySubType.GetLinkageJobworkForceClose; break;
                case AbMenuMaster.AbGatePass_In:
                case AbMenuMaster.AbGatePass_Out: qt = GetQuerySubType.GetLinkageJobwork_In_InvoiceForceClose; break;
            }
           
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            // A parent type with no case in the switch leaves qt at None, so the caller gets the
            // generic Error result before any database work is done.
            if (qt == GetQuerySubType.None) { return ret; }
            string str_error = string.Empty;
            DataSet ds = null;
            APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret, false, "");
            // When no extended data can be resolved, ret is returned as it stands; it still
            // carries the default Error unless GetExtendedData changed it.
            if (ext_data == null)
            { return ret; }
            try
            {
                string ss = "";
                // The branch filter is built only for multi-location companies; otherwise ss stays
                // empty and the query gets no location condition.
                if (ServerStatic.GetCompanyGeneralSetup(ext_data).is_multi_location)
                {
                    if (!string.IsNullOrWhiteSpace(location_ids))
                    {
                        // Quotes and backslashes are stripped before each comma-separated id is
                        // quoted, so "a,b" becomes "'a','b'" for the IN list.
                        location_ids = "'" + location_ids.Replace("'", "").Replace("\\", "").Replace(",", "','") + "'";
                        ss = ss + " and parent.branch_id in (" + location_ids + ") ";
                    }
                    else
                    {
                        // With no locations given, every location of the company is allowed except
                        // those listed for this user in con_user_permission_data_skip with the
                        // Location access-right type.
                        ss = ss + " and parent.branch_id in (Select id from mst_location where company_id = '" + ext_data.company_id + "' and id not in(select master_id from con_user_permission_data_skip where company_id = '" + ext_data.company_id + "' and type = " + AbDataAccessRight.Location.GetHashCode() + " and user_id = '" + ext_data.user_id + "')) ";
                    }
                }
                // loc_level is passed unchanged as the last integer parameter of the query.
                int loc_level = 4;
                // Parameters are handed over in this order; ss goes in as a ReplaceInQuery
                // parameter, so it becomes part of the query text rather than a bound value.
                ds = DataAccess.GetData(ext_data, DatabaseType.Online, qt, out str_error, new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id),
                   new QueryParamML(ParamTypeML.Guid, ext_data.company_id),
                   new QueryParamML(ParamTypeML.Int, vtype.GetHashCode()),
                   new QueryParamML(ParamTypeML.Int, parent.GetHashCode()),
                   new QueryParamML(ParamTypeML.Date, from_date),
                   new QueryParamML(ParamTypeML.Date, to_date),
                   new QueryParamML(ParamTypeML.ReplaceInQuery, ss),
                   new QueryParamML(ParamTypeML.Int, loc_level));



						// A non-empty error text from the data layer takes precedence over any
						// data returned.
						if (!string.IsNullOrWhiteSpace(str_error))
						{ return new ABServiceRetObject(APIReturnCode.Error, str_error); }

						// No rows is not a failure: the call reports OK with the
						// LinkageDataNotExist message and no JSON table.
						if (ABConvert.IsEmptyDataSet(ds)) { return new ABServiceRetObject(APIReturnCode.OK, "LinkageDataNotExist"); }

						ret.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);

				return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetDocumentPendingForClose" + Environment.NewLine + ex.Message.ToString());
            }
        }


        /// <summary>
        /// Writes a force-close quantity for each selected detail line, tagging each write with the
        /// linkage's current and parent document types and the line's own document number and date.
        /// </summary>
        public ABServiceRetObject UpdateForceCloseQty(LinkageOption linkage_option, List<ABLinkageForceCloseInfo> lstDetail)
        {
            if (linkage_option == LinkageOption.None) { return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : linkage_option"); }
            // A null or empty list is rejected before any extended data or subscription lookup.
            if (lstDetail == null || lstDetail.Count <= 0) { return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : lstDetail"); }
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret, false, "");
                if (ext_data == null)
                { return ret; }
                // An expired subscription is reported with the ForceUpdate code, and nothing is
                // written.
                if (FABDataService.IsSubscriptionExpired(ext_data))
                {
                    return new ABServiceRetObject(APIReturnCode.ForceUpdate, "SubscriptionExpired");
                }
                List<SetDataInfo> lstSetData = new List<SetDataInfo>();

                AbMenuMaster vtype = ABConvertBusiness.GetCurrentDocumentForLinkage(linkage_option);
                AbMenuMaster parent = ABConvertBusiness.GetParentDocumentForLinkage(linkage_option);
                // Nothing is written while this loop runs; it only collects one SetDataInfo per
                // detail line, and all of them go to DataAccess.SetData in one call at the end.
                foreach (var item in lstDetail)
                {
                    // Each row gets a new Guid and the server's local DateTime.Now; vno is passed
                    // with a length of 45, and the vno and vdate pair is supplied twice in this
                    // order.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.UpdateForceCloseQty, new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, ext_data.company_id)
                        , new QueryParamML(ParamTypeML.Guid, item.detail_id)
                        , new QueryParamML(ParamTypeML.Int, vtype.GetHashCode())
                        , new QueryParamML(ParamTypeML.Decimal, item.qty)
                        , new QueryParamML(ParamTypeML.Guid, Guid.NewGuid())
                        , new QueryParamML(ParamTypeML.DateTime, DateTime.Now)
                        , new QueryParamML(ParamTypeML.Int, parent.GetHashCode())
                        , new QueryParamML(ParamTypeML.Guid, item.vid)
                        , new QueryParamML(ParamTypeML.String, item.vno,45)
                        , new QueryParamML(ParamTypeML.Date, item.vdate)
                        , new QueryParamML(ParamTypeML.String, item.vno, 45)
                        , new QueryParamML(ParamTypeML.Date, item.vdate)));
                }
                // The result of SetData is returned as is, so its code and message reach the
                // caller unchanged.
                return DataAccess.SetData(ext_data, lstSetData);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: UpdateForceCloseQty" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Replaces the three miscellaneous rates on each listed invoice, recalculates the bill and
        /// saves it.
        /// </summary>
        public ABServiceRetObject UpdateDiscountOnBills(List<AbUpdateDiscountOnBill> lstInfo)
        {
            if (lstInfo == null || lstInfo.Count <= 0) { return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : lstInfo"); }
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret, false, "");
                if (ext_data == null)
                { return ret; }
                if (FABDataService.IsSubscriptionExpired(ext_data))
                {
                    return new ABServiceRetObject(APIReturnCode.ForceUpdate, "SubscriptionExpired");
                }
               string str_error = "";
                foreach (AbUpdateDiscountOnBill item in lstInfo)
                {
                    // The whole invoice is loaded so that it can be recalculated and saved in
                    // full, not just patched.
                    AbIInvoice invoice = FABDataService.GetInvoice(ext_data, item.id, AbMenuMaster.AbInvoice, ret, out str_error);

                    // Only the three misc rates change; CalculateBill has to run after them so
                    // that the totals saved below follow the new rates.
                    invoice.document_billing_charges.misc1_rate = item.misc_rate1;
                    invoice.document_billing_charges.misc2_rate = item.misc_rate2;
                    invoice.document_billing_charges.misc3_rate = item.misc_rate3;
                    BillCalulation.CalculateBill(ext_data, invoice);

                    // Invoices are saved one at a time; the first save that is not OK ends the
                    // loop and is returned, and this method does nothing to undo invoices saved
                    // before it.
                    ret = FABDataService.SaveUpdate_Invoice(ext_data, AbMenuMaster.AbInvoice, false, invoice);
                    if(ret.ReturnCode != APIReturnCode.OK)
                    {
                        return ret;
                    }
                }
                // On success the message is empty and no JSON table is attached.
                return new ABServiceRetObject(APIReturnCode.OK, "");
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: UpdateDiscountOnBills" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion

        #region Estimate 

        /// <summary>
        /// Passes straight through with the document type fixed to AbEstimate; no extended data is
        /// resolved here.
        /// </summary>
        public ABServiceRetObject Display_Estimate(string id)
        {
            return FABDataService.Display_Estimate(id, AbMenuMaster.AbEstimate);
        }

        /// <summary>
        /// Resolves the caller's extended data and saves or updates the estimate as AbEstimate,
        /// using is_new_mode to choose insert or update.
        /// </summary>
        public ABServiceRetObject SaveUpdate_Estimate(bool is_new_mode, AbEstimate estimate)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret, false, "");
                if (ext_data == null)
                { return ret; }
                return FABDataService.SaveUpdate_Estimate(ext_data, AbMenuMaster.AbEstimate, is_new_mode, estimate);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: SaveUpdate_Estimate" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion

        #region Distribution

        /// <summary>
        /// Unlike Display_Estimate, the caller chooses the document type, which is passed through
        /// with the id.
        /// </summary>
        public ABServiceRetObject Display_Order(AbMenuMaster vtype, string id)
        {
            return FABDataService.Display_Order(id, vtype);
        }
        #endregion

        /// <summary>
        /// Returns the salesman id and value linked to the current user, serialised with
        /// ABConvert.ClassToJson into the JSON table.
        /// </summary>
        public ABServiceRetObject GetSalesmanIDForUser()
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(ret, false, "");
                if (ext_data == null)
                { return ret; }

                AbIIDValue idv = FABHRPayroll.GetSalesmanIDForUser(ext_data);
                ret.JsonDataTable = ABConvert.ClassToJson(idv);
				return AbGeneralFunction.ReturnOK(ret);
			}
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: GetSalesmanIDForUser" + Environment.NewLine + ex.Message.ToString());
            }
        }
    }
}
