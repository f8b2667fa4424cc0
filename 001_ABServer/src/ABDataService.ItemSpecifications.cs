/*
 * Serves item-related requests for the data service. It finds the stock row behind a set of
 * multi-detail values, builds a new document from a parent document, and passes display and save
 * requests for metal rates, item specifications, item templates, challans, inter-branch transfers
 * and item prices on to FABDataService. Save methods first get the caller's context from
 * APIExtendedData.GetExtendedData, handing it the UNKNOWN_ERROR result object they created, and
 * return that object unchanged when no context comes back. Caught exceptions are logged and
 * returned as UNKNOWN_ERROR, with the API name and a newline placed before the message. Metal-rate
 * and item-price saves collect their write commands in a list and commit them with one
 * DataAccess.SetData call at the end.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.ServiceModel.Web;
using ABGeneral;
using System.Data;
using System.Reflection;
using MySql.Data.MySqlClient;


namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        #region ITEM

        /// <summary>
        /// Looks up one stock row for an item by its multi-detail text (multi_detail) and returns
        /// the item, the three value columns as imei1 to imei3, the quantities and the prices as
        /// JSON in JsonDataTable. It builds optional branch, warehouse and sub-item filters from
        /// company settings. It also builds an optional HAVING clause, and both go into the
        /// GetMultiDetailInfo query.
        /// </summary>
        public ABGeneral.ABServiceRetObject GetMultiDetailInfo(string multi_detail, string location_id, string warehouse_id, string item_id, string sub_item_id, string vdate, string vid, bool is_return)
        {
            // The result starts as UNKNOWN_ERROR so that an early return after a failed context
            // lookup still reports an error; GetExtendedData receives this object, and it is also
            // the object filled and passed to ReturnOK on success.
            ABGeneral.ABServiceRetObject oret = new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.UNKNOWN_ERROR, "Error");
            // The seven checks reject only null, with INVALID_INPUT and the field name; empty
            // strings pass here and are handled by the Guid-empty logic below. All seven run
            // before any context or database access.
            if (multi_detail == null)
            {
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.INVALID_INPUT, "Invalid Input : multi_detail");
            }
            if (location_id == null)
            {
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.INVALID_INPUT, "Invalid Input : location_id");
            }
            if (warehouse_id == null)
            {
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.INVALID_INPUT, "Invalid Input : warehouse_id");
            }
            if (item_id == null)
            {
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.INVALID_INPUT, "Invalid Input : item_id");
            }
            if (sub_item_id == null)
            {
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.INVALID_INPUT, "Invalid Input : sub_item_id");
            }
            if (vdate == null)
            {
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.INVALID_INPUT, "Invalid Input : vdate");
            }
            if (vid == null)
            {
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.INVALID_INPUT, "Invalid Input : vid");
            }
            // Filled only from the first result row, then serialized; a lookup that finds nothing
            // never uses it.
            ABGeneral.AbIMultiDetailRow row = new ABGeneral.AbIMultiDetailRow();
            try
            {
                // Context lookup is done after input validation; a null context means oret already
                // describes the failure.
                APIExtendedData oinfo = ABServer.APIExtendedData.GetExtendedData(oret, false, "");
                if (oinfo == null)
                {
                    return oret;
                }
                // Company and inventory setup decide which of the caller's filters are kept: a
                // filter the company does not use is cleared even when the caller supplies it.
                ABGeneral.AbICompanyGeneralSetup odbset = ServerStatic.GetCompanyGeneralSetup(oinfo);
                ABGeneral.AbIInventorySetup odbinvsetup = ABServer.ServerStatic.GetCompanyInventorySetup(oinfo);
                string message = string.Empty;
                // Collects SQL fragments that each begin with " and", so they can be appended to a
                // condition in the stored query; the whole string is passed as a ReplaceInQuery
                // parameter.
                string expression = "";
                // The text of Guid.Empty is removed so an all-zero id is treated like no id; when
                // multi-location is off the id is cleared anyway, and a branch clause is added
                // only if ToGuid then yields a non-empty Guid.
                location_id = location_id.Replace(Guid.Empty.ToString(), "");
                if (!odbset.is_multi_location)
                {
                    location_id = string.Empty;
                }
                if (ABGeneral.ABConvert.ToGuid(location_id) != Guid.Empty)
                {
                    expression += " and st.branch_id = '" + location_id + "'";
                }
                // Same clearing rule for the warehouse: it is dropped when the inventory setup has
                // no warehouse management.
                warehouse_id = warehouse_id.Replace(Guid.Empty.ToString(), "");
                if (odbinvsetup.manage_warehouse_option == ABGeneral.ABWarehouseOption.NONE)
                {
                    warehouse_id = string.Empty;
                }
                if (ABGeneral.ABConvert.ToGuid(warehouse_id) != Guid.Empty)
                {
                    expression += " and st.warehouse_id = '" + warehouse_id + "'";
                }
                // Same rule for the sub-item, dropped when the inventory setup has no sub-items.
                sub_item_id = sub_item_id.Replace(Guid.Empty.ToString(), "");
                if (odbinvsetup.sub_item == ABGeneral.AbSubItemSetup.NONE)
                {
                    sub_item_id = string.Empty;
                }
                if (ABGeneral.ABConvert.ToGuid(sub_item_id) != Guid.Empty)
                {
                    // Two SQL dialects: in MDB data mode the Access & operator joins a null
                    // sub_item_id with '' to give an empty string, while the other branch uses
                    // ifnull for the same comparison.
                    if (ABGeneral.offlineparameters.isMDBDataModeforService())
                    {
                        expression += " and (stmd.sub_item_id & '') = '" + sub_item_id + "'";
                    }
                    else
                    {
                        expression += " and ifnull(stmd.sub_item_id, '') = '" + sub_item_id + "'";
                    }
                }
                // Empty by default, so for returns the query has no HAVING clause and rows are
                // returned whatever their net quantity.
                string filter_exnr = "";

                // For non-returns, only groups with a positive net quantity are kept: ri_tag 0
                // rows add qty and all other rows subtract it. For example, one row with ri_tag 0
                // and qty 1 plus one row with another tag and qty 1 nets 0 and is filtered out.
                if (!is_return)
                {
                    // The MDB mode uses iif, the other mode uses CASE WHEN; both compute the same
                    // signed sum.
                    if (ABGeneral.offlineparameters.isMDBDataModeforService())
                    {
                        filter_exnr = @" Having sum(iif(stmd.ri_tag = 0, stmd.qty, -stmd.qty)) > 0 ";
                    }
                    else
                    {
                        filter_exnr = @" Having sum(case when stmd.ri_tag = 0 then stmd.qty else -stmd.qty end) > 0 ";
                    }
                }

                // The GetMultiDetailInfo subtype selects the query. The two ReplaceInQuery
                // parameters carry the filter and HAVING fragments built above, and the other six
                // are typed values: ids as Guid, multi_detail as String and vdate as Date.
                DataSet odt = DataAccess.GetData(oinfo, ABGeneral.DatabaseType.Online, DataAccess.GetQuerySubType.GetMultiDetailInfo, out message,
                    new QueryParamML(ParamTypeML.Guid, oinfo.enterprise_id, MySqlDbType.Decimal),
                    new QueryParamML(ParamTypeML.Guid, oinfo.company_id, MySqlDbType.Decimal),
                    new QueryParamML(ParamTypeML.Guid, item_id, MySqlDbType.Decimal),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, expression, MySqlDbType.Decimal),
                    new QueryParamML(ParamTypeML.String, multi_detail, MySqlDbType.Decimal),
                    new QueryParamML(ParamTypeML.Date, vdate, MySqlDbType.Decimal),
                    new QueryParamML(ParamTypeML.Guid, vid, MySqlDbType.Decimal),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, filter_exnr, MySqlDbType.Decimal));

                // A non-blank message from GetData counts as a failure and is returned before the
                // data set is looked at.
                if (!string.IsNullOrWhiteSpace(message))
                {
                    return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.UNKNOWN_ERROR, message);
                }
                // Nothing found is reported as PASS with "No Record Found" and no JsonDataTable,
                // so callers must check for data and not only the return code.
                if (ABGeneral.ABConvert.IsEmptyDataSet(odt))
                {
                    return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.PASS, "No Record Found");
                }
                // Only the first row is read even if the query returns several.
                DataRow orow = odt.Tables[0].Rows[0];
                row.item_id = ABGeneral.ABConvert.ToString(orow["item_id"]);
                row.imei1 = ABGeneral.ABConvert.ToString(orow["value_1"]);
                row.imei2 = ABGeneral.ABConvert.ToString(orow["value_2"]);
                row.imei3 = ABGeneral.ABConvert.ToString(orow["value_3"]);
                row.qty = ABGeneral.ABConvert.ToDouble(orow["qty"]);
                row.pack_qty = ABGeneral.ABConvert.ToDouble(orow["pack_qty"]);
                row.MRP = ABGeneral.ABConvert.ToDouble(orow["mrp"]);
                row.sales_price = ABGeneral.ABConvert.ToDouble(orow["sales_price"]);
                // The JSON goes into the oret created at the top, which ReturnOK then turns into
                // the success result.
                oret.JsonDataTable = ABGeneral.ABConvert.ClassToJson(row);
                return ABGeneral.AbGeneralFunction.ReturnOK(oret);
            }
            catch (Exception ee)
            {
                // Any exception, including one from the conversions above, is logged and returned
                // as UNKNOWN_ERROR with the API name before the exception message.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ee, ee.Message, "");
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.UNKNOWN_ERROR, "API: GetMultiDetailInfo" + System.Environment.NewLine + ee.Message.ToString());
            }
        }

        /// <summary>
        /// Builds a new document of type current_vtype from the existing parent document parent_id.
        /// The parent's type comes from GetParentDocument for this document type and payment stage.
        /// The parent is loaded with the matching Display_ method and deserialized, and it is then
        /// converted by a FABClassConversion method chosen by current_vtype.
        /// </summary>
        public ABGeneral.ABServiceRetObject GetPullDocumentData(ABGeneral.AbMenuMaster current_vtype, string parent_id, ABGeneral.ABPaymentStageOption payment_stage)
        {
            ABGeneral.ABServiceRetObject oret = new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.UNKNOWN_ERROR, "Error");
            try
            {
                // Here the context is resolved before the inputs are checked, and invalid inputs
                // are reported as UNKNOWN_ERROR rather than INVALID_INPUT.
                APIExtendedData oinfo = APIExtendedData.GetExtendedData(oret, false, "");
                if (oinfo == null)
                {
                    return oret;
                }
                if (current_vtype == ABGeneral.AbMenuMaster.NONE)
                {
                    return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.UNKNOWN_ERROR, "Invalid Input: current_vtype");
                }
                // parent_id must convert to a non-empty Guid; a null or all-zero id is rejected
                // here.
                if (ABGeneral.ABConvert.ToGuid(parent_id) == Guid.Empty)
                {
                    return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.UNKNOWN_ERROR, "Invalid Input: parent_id");
                }

                // The document setup of the new document type controls whether pulling is allowed
                // and whether item lines come along.
                ABGeneral.AbIDocumentGeneralConfiguration odc = ServerStatic.GetDocumentSetup(oinfo, current_vtype);
                // The parent type depends on payment_stage as well as on the new document type;
                // NONE means no parent is configured and stops the pull.
                ABGeneral.AbMenuMaster parent_vtype = ABServer.FABDataService.GetParentDocument(oinfo, current_vtype, payment_stage);
                if (parent_vtype == ABGeneral.AbMenuMaster.NONE)
                {
                    return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.UNKNOWN_ERROR, "Parent Document not set");
                }
                // Stops unless the setup allows a full pull, and puts the configured option name
                // into the message.
                if (!odc.PullFullDocument())
                {
                    return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.UNKNOWN_ERROR, "Pull Document Option is " + odc.pull_document_option.ToString());
                }

                // Each case follows the same steps: load the parent, return a non-PASS load result
                // as is, deserialize it, empty item_detail when the option is
                // HEADER_WITH_REFERENCE, then convert. When no current_vtype test matches, the
                // case breaks and the parent's PASS display result is returned at the end. For
                // example, an ORDER parent pulled into an ESTIMATE returns the order's own JSON.
                switch (parent_vtype)
                {
                    // Order and import-order parents can become invoices, dispatches, requisitions
                    // or import orders.
                    case ABGeneral.AbMenuMaster.ORDER:
                    case ABGeneral.AbMenuMaster.IMPORT_ORDER:
                        oret = FABDataService.Display_Order(parent_id, parent_vtype);
                        if (oret.ReturnCode != ABGeneral.APIReturnCode.PASS)
                        {
                            return oret;
                        }
                        AbOrder o_order = ABGeneral.ABConvert.JsonToClass(typeof(AbOrder), oret.JsonDataTable) as AbOrder;
                        // HEADER_WITH_REFERENCE copies only the header: the lines are replaced by
                        // an empty list before conversion.
                        if (odc.pull_document_option == AbPullDocumentOption.HEADER_WITH_REFERENCE)
                        {
                            o_order.item_detail = new List<AbItemDetail>();
                        }
                        if (current_vtype == ABGeneral.AbMenuMaster.INVOICE || current_vtype == ABGeneral.AbMenuMaster.EXPORT_INVOICE)
                        {
                            return ABServer.FABClassConversion.GetInvoiceFromOrder(oinfo, o_order, current_vtype, parent_vtype);
                        }
                        if (current_vtype == ABGeneral.AbMenuMaster.DISPATCH || current_vtype == ABGeneral.AbMenuMaster.EXPORT_DISPATCH)
                        {
                            return ABServer.FABClassConversion.GetDispatchFromOrder(oinfo, o_order, current_vtype, parent_vtype);
                        }
                        if (current_vtype == ABGeneral.AbMenuMaster.REQUISITION)
                        {
                            return ABServer.FABClassConversion.GetRequisitionFromOrder(oinfo, o_order, current_vtype, parent_vtype);
                        }
                        if (current_vtype == ABGeneral.AbMenuMaster.IMPORT_ORDER)
                        {
                            return ABServer.FABClassConversion.GetOrderFromOrder(oinfo, o_order, current_vtype, parent_vtype);
                        }
                        break;
                    // Delivery-type parents (dispatch, sales return, export dispatch, jobwork
                    // supply) load through Display_Delivery and can become any of four invoice
                    // types or a dispatch.
                    case ABGeneral.AbMenuMaster.DISPATCH:
                    case ABGeneral.AbMenuMaster.SALES_RETURN:
                    case ABGeneral.AbMenuMaster.EXPORT_DISPATCH:
                    case ABGeneral.AbMenuMaster.JOBWORK_SUPPLY:
                        oret = FABDataService.Display_Delivery(parent_id, parent_vtype);
                        if (oret.ReturnCode != ABGeneral.APIReturnCode.PASS)
                        {
                            return oret;
                        }
                        ABGeneral.AbIDelivery o_dispatch = ABGeneral.ABConvert.JsonToClass(typeof(ABGeneral.AbIDelivery), oret.JsonDataTable) as ABGeneral.AbIDelivery;
                        if (odc.pull_document_option == AbPullDocumentOption.HEADER_WITH_REFERENCE)
                        {
                            o_dispatch.item_detail = new List<AbItemDetail>();
                        }
                        if (current_vtype == ABGeneral.AbMenuMaster.INVOICE || current_vtype == ABGeneral.AbMenuMaster.EXPORT_INVOICE || current_vtype == ABGeneral.AbMenuMaster.TAX_INVOICE || current_vtype == ABGeneral.AbMenuMaster.RETAIL_INVOICE)
                        {
                            return ABServer.FABClassConversion.GetInvoiceFromDispatch(oinfo, o_dispatch, current_vtype, parent_vtype);
                        }
                        if (current_vtype == ABGeneral.AbMenuMaster.DISPATCH || current_vtype == ABGeneral.AbMenuMaster.EXPORT_DISPATCH)
                        {
                            return ABServer.FABClassConversion.GetDispatchFromDispatch(oinfo, o_dispatch, current_vtype, parent_vtype);
                        }
                        break;
                    // Invoice parents can become another invoice-type document, a debit or credit
                    // note, a return exchange or a repair order through GetInvoiceFromInvoice, or
                    // a dispatch.
                    case ABGeneral.AbMenuMaster.INVOICE:
                    case ABGeneral.AbMenuMaster.TAX_INVOICE:
                    case ABGeneral.AbMenuMaster.EXPORT_INVOICE:
                        oret = FABDataService.Display_Invoice(parent_id, parent_vtype);
                        if (oret.ReturnCode != ABGeneral.APIReturnCode.PASS)
                        {
                            return oret;
                        }
                        ABGeneral.AbIInvoice o_invoice = ABGeneral.ABConvert.JsonToClass(typeof(ABGeneral.AbIInvoice), oret.JsonDataTable) as ABGeneral.AbIInvoice;
                        if (odc.pull_document_option == AbPullDocumentOption.HEADER_WITH_REFERENCE)
                        {
                            o_invoice.item_detail = new List<AbItemDetail>();
                        }
                        if (current_vtype == ABGeneral.AbMenuMaster.SALES_DEBIT_NOTE || current_vtype == ABGeneral.AbMenuMaster.SALES_RETURN_EXCHANGE || current_vtype == ABGeneral.AbMenuMaster.TAX_INVOICE ||
                            current_vtype == ABGeneral.AbMenuMaster.EXPORT_INVOICE || current_vtype == ABGeneral.AbMenuMaster.REPAIR_ORDER || current_vtype == ABGeneral.AbMenuMaster.SALES_CREDIT_NOTE || 
                            current_vtype == ABGeneral.AbMenuMaster.RETAIL_INVOICE || current_vtype == ABGeneral.AbMenuMaster.INVOICE)
                        {
                            return ABServer.FABClassConversion.GetInvoiceFromInvoice(oinfo, o_invoice, current_vtype, parent_vtype);
                        }
                        if (current_vtype == ABGeneral.AbMenuMaster.DISPATCH)
                        {
                            return ABServer.FABClassConversion.GetDispatchFromInvoice(oinfo, o_invoice, current_vtype, parent_vtype);
                        }
                        break;
                    // Inter-branch parents are converted whatever current_vtype is, so this case
                    // never falls through to the end.
                    case ABGeneral.AbMenuMaster.BRANCH_DISPATCH:
                    case ABGeneral.AbMenuMaster.BRANCH_RECEIVE:
                        oret = FABDataService.Display_InterBranch(parent_id, parent_vtype);
                        if (oret.ReturnCode != ABGeneral.APIReturnCode.PASS)
                        {
                            return oret;
                        }
                        ABGeneral.AbIInterBranch o_interbranch = ABGeneral.ABConvert.JsonToClass(typeof(ABGeneral.AbIInterBranch), oret.JsonDataTable) as ABGeneral.AbIInterBranch;
                        if (odc.pull_document_option == AbPullDocumentOption.HEADER_WITH_REFERENCE)
                        {
                            o_interbranch.item_detail = new List<AbItemDetail>();
                        }
                        // KeepPendingLines gets the current type, the parent id and the line list
                        // before the conversion, so the conversion sees the list as it leaves that
                        // call; with HEADER_WITH_REFERENCE the list is already empty here.
                        FABDataService.KeepPendingLines(oinfo, current_vtype, parent_id, o_interbranch.item_detail);
                        return ABServer.FABClassConversion.GetInterbranchRecFromInterbranchIss(oinfo, o_interbranch, current_vtype, parent_vtype);
                    // Estimate parents can become an order, a dispatch or an invoice.
                    case ABGeneral.AbMenuMaster.ESTIMATE:
                        oret = FABDataService.Display_Estimate(parent_id, parent_vtype);
                        if (oret.ReturnCode != ABGeneral.APIReturnCode.PASS)
                        {
                            return oret;
                        }
                        ABGeneral.AbEstimate o_estimate = ABGeneral.ABConvert.JsonToClass(typeof(ABGeneral.AbEstimate), oret.JsonDataTable) as ABGeneral.AbEstimate;
                        if (odc.pull_document_option == AbPullDocumentOption.HEADER_WITH_REFERENCE)
                        {
                            o_estimate.item_detail = new List<AbItemDetail>();
                        }
                        if (current_vtype == ABGeneral.AbMenuMaster.ORDER)
                        {
                            return ABServer.FABClassConversion.GetOrderFromEstimate(oinfo, o_estimate, current_vtype, parent_vtype);
                        }
                        if (current_vtype == ABGeneral.AbMenuMaster.DISPATCH)
                        {
                            return ABServer.FABClassConversion.GetDispatchFromEstimate(oinfo, o_estimate, current_vtype, parent_vtype);
                        }
                        if (current_vtype == ABGeneral.AbMenuMaster.INVOICE)
                        {
                            return ABServer.FABClassConversion.GetInvoiceFromEstimate(oinfo, o_estimate, current_vtype, parent_vtype);
                        }
                        break;
                    // Jobwork and weighment parents can become a jobwork receive or purchase
                    // weighment through GetJobworkFromJobwork, or one of the two jobwork receive
                    // invoice types.
                    case ABGeneral.AbMenuMaster.JOBWORK_ISSUE:
                    case ABGeneral.AbMenuMaster.JOBWORK_RECEIVE:
                    case ABGeneral.AbMenuMaster.PURCHASE_WEIGHMENT:
                    case ABGeneral.AbMenuMaster.SALES_WEIGHMENT:
                        oret = FABDataService.Display_Jobwork(parent_id, parent_vtype);
                        if (oret.ReturnCode != ABGeneral.APIReturnCode.PASS)
                        {
                            return oret;
                        }
                        ABGeneral.AbIJobwork o_jobwork = ABGeneral.ABConvert.JsonToClass(typeof(ABGeneral.AbIJobwork), oret.JsonDataTable) as ABGeneral.AbIJobwork;
                        if (odc.pull_document_option == AbPullDocumentOption.HEADER_WITH_REFERENCE)
                        {
                            o_jobwork.item_detail = new List<AbItemDetail>();
                        }
                        if (current_vtype == ABGeneral.AbMenuMaster.JOBWORK_RECEIVE || current_vtype == ABGeneral.AbMenuMaster.PURCHASE_WEIGHMENT)
                        {
                            return ABServer.FABClassConversion.GetJobworkFromJobwork(oinfo, o_jobwork, current_vtype, parent_vtype);
                        }
                        if (current_vtype == ABGeneral.AbMenuMaster.JOBWORK_RECEIVE_INVOICE || current_vtype == ABGeneral.AbMenuMaster.JOBWORK_RECEIVE_INVOICE_PAID)
                        {
                            return ABServer.FABClassConversion.GetInvoiceFromJobwork(oinfo, o_jobwork, current_vtype, parent_vtype);
                        }
                        break;
                    // A POS order parent can only become a POS invoice.
                    case ABGeneral.AbMenuMaster.POSORDER:
                        oret = FABDataService.Display_POSOrder(parent_id, parent_vtype);
                        if (oret.ReturnCode != ABGeneral.APIReturnCode.PASS)
                        {
                            return oret;
                        }
                        ABGeneral.AbIPOSOrder o_posorder = ABGeneral.ABConvert.JsonToClass(typeof(ABGeneral.AbIPOSOrder), oret.JsonDataTable) as ABGeneral.AbIPOSOrder;
                        if (odc.pull_document_option == AbPullDocumentOption.HEADER_WITH_REFERENCE)
                        {
                            o_posorder.item_detail = new List<AbItemDetail>();
                        }
                        if (current_vtype == ABGeneral.AbMenuMaster.POSINVOICE)
                        {
                            return ABServer.FABClassConversion.GetPOSInvoiceFromPOSOrder(oinfo, o_posorder, current_vtype, parent_vtype);
                        }
                        break;
                }

                // Reached after a break or for a parent type without a case. After a break it is
                // the parent's display result; for an unhandled type it is the object created at
                // the top, as GetExtendedData left it.
                return oret;

            }
            catch (Exception ee)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ee, ee.Message, "");
                // Exceptions, including a failed deserialization that leaves a null document, are
                // logged and returned as UNKNOWN_ERROR.
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.UNKNOWN_ERROR, "API: GetPullDocumentData" + System.Environment.NewLine + ee.Message.ToString());
            }
        }

        #endregion ITEM

        #region METAL_RATE

        /// <summary>
        /// Passed straight on to FABDataService without a context lookup or exception handling
        /// here.
        /// </summary>
        public ABGeneral.ABServiceRetObject DisplayMetalRate(string id)
        {
            return FABDataService.Display_MetalRate(id);
        }

        public ABGeneral.ABServiceRetObject GetLatestMetalRate(string effective_from)
        {
            return FABDataService.GetLatestMetalRate(effective_from);
        }

        /// <summary>
        /// Saves a metal rate in two stages: FABDataService builds the commands into lstcmd, and
        /// the commands are written only if that stage returns PASS.
        /// </summary>
        public ABGeneral.ABServiceRetObject SaveUpdate_MetalRate(bool is_new_mode, ABGeneral.AbMetalRate rate_master)
        {
            List<SetDataInfo> lstcmd = new List<SetDataInfo>();
            ABGeneral.ABServiceRetObject oret = new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.UNKNOWN_ERROR, "Error");
            try
            {
                APIExtendedData oinfo = ABServer.APIExtendedData.GetExtendedData(oret, false, "");
                if (oinfo == null)
                {
                    return oret;
                }

                // Gets the commands into lstcmd and returns its result unchanged on any failure,
                // so nothing is written.
                oret = FABDataService.SaveUpdate_MetalRate(oinfo, is_new_mode, rate_master, lstcmd);
                if (oret.ReturnCode != ABGeneral.APIReturnCode.PASS)
                {
                    return oret;
                }

                // All collected commands are committed by one SetData call, whose result is
                // returned to the caller.
                return ABServer.DataAccess.SetData(oinfo, lstcmd);

            }
            catch (Exception ee)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ee, ee.Message, "");
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.UNKNOWN_ERROR, "API: SaveUpdate_MetalRate" + System.Environment.NewLine + ee.Message.ToString());
            }
        }

        #endregion METAL_RATE

        #region SPECIFICATION

        /// <summary>
        /// Context lookup plus delegation; the FABDataService method both validates and saves, and
        /// its result is returned as is.
        /// </summary>
        public ABGeneral.ABServiceRetObject SaveUpdate_ItemSpecificationType(bool is_new_mode, ABIItemSpecificationType master)
        {
            ABGeneral.ABServiceRetObject oret = new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.UNKNOWN_ERROR, "Error");
            try
            {
                APIExtendedData oinfo = ABServer.APIExtendedData.GetExtendedData(oret, false, "");
                if (oinfo == null)
                {
                    return oret;
                }

                return FABDataService.SaveUpdate_ItemSpecificationType(oinfo, is_new_mode, master);
            }
            catch (Exception ee)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ee, ee.Message, "");
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.UNKNOWN_ERROR, "API: SaveUpdate_ItemSpecificationType" + System.Environment.NewLine + ee.Message.ToString());
            }
        }

        /// <summary>
        /// Each specification display passes its own menu type to the shared FABDataService display
        /// method.
        /// </summary>
        public ABGeneral.ABServiceRetObject Display_ItemSpecificationType(string id)
        {
            return FABDataService.Display_ItemSpecificationType(AbMenuMaster.ITEM_SPECIFICATION_TYPE, id);
        }

        /// <summary>
        /// Same context-then-delegate steps as the specification type save.
        /// </summary>
        public ABGeneral.ABServiceRetObject SaveUpdate_ItemSpecificationGroup(bool is_new_mode, ABIItemSpecificationGroup master)
        {
            ABGeneral.ABServiceRetObject oret = new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.UNKNOWN_ERROR, "Error");
            try
            {
                APIExtendedData oinfo = ABServer.APIExtendedData.GetExtendedData(oret, false, "");
                if (oinfo == null)
                {
                    return oret;
                }

                return FABDataService.SaveUpdate_ItemSpecificationGroup(oinfo, is_new_mode, master);
            }
            catch (Exception ee)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ee, ee.Message, "");
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.UNKNOWN_ERROR, "API: SaveUpdate_ItemSpecificationGroup" + System.Environment.NewLine + ee.Message.ToString());
            }
        }

        public ABGeneral.ABServiceRetObject Display_ItemSpecificationGroup(string id)
        {
            return FABDataService.Display_ItemSpecificationGroup(AbMenuMaster.ITEM_SPECIFICATION_GROUP, id);
        }

        /// <summary>
        /// Same context-then-delegate steps; the matching display below passes ITEM_SPECIFICATION
        /// as its menu type.
        /// </summary>
        public ABGeneral.ABServiceRetObject SaveUpdate_ItemSpecificationTemplate(bool is_new_mode, ABIItemSpecificationTemplate master)
        {
            ABGeneral.ABServiceRetObject oret = new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.UNKNOWN_ERROR, "Error");
            try
            {
                APIExtendedData oinfo = ABServer.APIExtendedData.GetExtendedData(oret, false, "");
                if (oinfo == null)
                {
                    return oret;
                }

                return FABDataService.SaveUpdate_ItemSpecificationTemplate(oinfo, is_new_mode, master);
            }
            catch(Exception ee)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ee, ee.Message, "");
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.UNKNOWN_ERROR, "API: SaveUpdate_ItemSpecificationTemplate" + System.Environment.NewLine + ee.Message.ToString());
            }
        }

        public ABGeneral.ABServiceRetObject Display_ItemSpecificationTemplate(string id)
        {
            return FABDataService.Display_ItemSpecificationTemplate(AbMenuMaster.ITEM_SPECIFICATION, id);
        }

        /// <summary>
        /// Same context-then-delegate steps for specification values.
        /// </summary>
        public ABGeneral.ABServiceRetObject SaveUpdate_ItemSpecificationValue(bool is_new_mode, ABIItemSpecificationValue master)
        {
            ABGeneral.ABServiceRetObject oret = new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.UNKNOWN_ERROR, "Error");
            try
            {
                APIExtendedData oinfo = ABServer.APIExtendedData.GetExtendedData(oret, false, "");
                if (oinfo == null)
                {
                    return oret;
                }

                return FABDataService.SaveUpdate_ItemSpecificationValue(oinfo, is_new_mode, master);
            }
            catch (Exception ee)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ee, ee.Message, "");
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.UNKNOWN_ERROR, "API: SaveUpdate_ItemSpecificationValue" + System.Environment.NewLine + ee.Message.ToString());
            }
        }

        public ABGeneral.ABServiceRetObject Display_ItemSpecificationValue(string id)
        {
            return FABDataService.Display_ItemSpecificationValue(AbMenuMaster.ITEM_SPECIFICATION_VALUE, id);
        }

        /// <summary>
        /// Specifications for one item are read and saved directly through FABDataService, without
        /// a context lookup or exception handling here.
        /// </summary>
        public ABGeneral.ABServiceRetObject Display_ItemSpecification(string item_id)
        {
            return FABDataService.Display_ItemSpecification(item_id);
        }

        public ABGeneral.ABServiceRetObject Save_ItemSpecification(ABIItemSpecification data)
        {
            return FABDataService.Save_ItemSpecification(data);
        }

        #endregion SPECIFICATION

        #region FREE_ITEM_TEMPLATE

        /// <summary>
        /// Free, suggested, similar and item-set templates each pair a context-then-delegate save
        /// with a display that passes its own menu type.
        /// </summary>
        public ABGeneral.ABServiceRetObject SaveUpdate_FreeItemTemplate(bool is_new_mode, ABIFreeItemTemplate master)
        {
            ABGeneral.ABServiceRetObject oret = new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.UNKNOWN_ERROR, "Error");
            try
            {
                APIExtendedData oinfo = ABServer.APIExtendedData.GetExtendedData(oret, false, "");
                if (oinfo == null)
                {
                    return oret;
                }

                return FABDataService.SaveUpdate_FreeItemTemplate(oinfo, is_new_mode, master);
            }
            catch (Exception ee)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ee, ee.Message, "");
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.UNKNOWN_ERROR, "API: SaveUpdate_FreeItemTemplate" + System.Environment.NewLine + ee.Message.ToString());
            }
        }

        public ABGeneral.ABServiceRetObject Display_FreeItemTemplate(string id)
        {
            return FABDataService.Display_FreeItemTemplate(AbMenuMaster.FREE_ITEM_TEMPLATE, id);
        }

        #endregion FREE_ITEM_TEMPLATE

        #region SUGGESTED_ITEM_TEMPLATE

        public ABGeneral.ABServiceRetObject SaveUpdate_SuggestedItemTemplate(bool is_new_mode, ABISuggestedItemTemplate master)
        {
            ABGeneral.ABServiceRetObject oret = new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.UNKNOWN_ERROR, "Error");
            try
            {
                APIExtendedData oinfo = ABServer.APIExtendedData.GetExtendedData(oret, false, "");
                if (oinfo == null)
                {
                    return oret;
                }

                return FABDataService.SaveUpdate_SuggestedItemTemplate(oinfo, is_new_mode, master);
            }
            catch (Exception ee)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ee, ee.Message, "");
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.UNKNOWN_ERROR, "API: SaveUpdate_SuggestedItemTemplate" + System.Environment.NewLine + ee.Message.ToString());
            }
        }

        public ABGeneral.ABServiceRetObject Display_SuggestedItemTemplate(string id)
        {
            return FABDataService.Display_SuggestedItemTemplate(AbMenuMaster.SUGGESTED_ITEM_TEMPLATE, id);
        }

        #endregion SUGGESTED_ITEM_TEMPLATE

        #region SIMILAR_ITEM_TEMPLATE

        public ABGeneral.ABServiceRetObject SaveUpdate_SimilarItemTemplate(bool is_new_mode, ABISimilarItemTemplate master)
        {
            ABGeneral.ABServiceRetObject oret = new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.UNKNOWN_ERROR, "Error");
            try
            {
                APIExtendedData oinfo = ABServer.APIExtendedData.GetExtendedData(oret, false, "");
                if (oinfo == null)
                {
                    return oret;
                }

                return FABDataService.SaveUpdate_SimilarItemTemplate(oinfo, is_new_mode, master);
            }
            catch (Exception ee)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ee, ee.Message, "");
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.UNKNOWN_ERROR, "API: SaveUpdate_SimilarItemTemplate" + System.Environment.NewLine + ee.Message.ToString());
            }
        }

        public ABGeneral.ABServiceRetObject Display_SimilarItemTemplate(string id)
        {
            return FABDataService.Display_SimilarItemTemplate(AbMenuMaster.SIMILAR_ITEM_TEMPLATE, id);
        }

        #endregion SIMILAR_ITEM_TEMPLATE

        #region ITEM_SET_TEMPLATE

        /// <summary>
        /// Accepts the ABISimilarItemTemplate type, the same type the similar-item save takes, and
        /// passes it to SaveUpdate_ItemSetTemplate.
        /// </summary>
        public ABGeneral.ABServiceRetObject SaveUpdate_ItemSetTemplate(bool is_new_mode, ABISimilarItemTemplate master)
        {
            ABGeneral.ABServiceRetObject oret = new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.UNKNOWN_ERROR, "Error");
            try
            {
                APIExtendedData oinfo = ABServer.APIExtendedData.GetExtendedData(oret, false, "");
                if (oinfo == null)
                {
                    return oret;
                }

                return FABDataService.SaveUpdate_ItemSetTemplate(oinfo, is_new_mode, master);
            }
            catch (Exception ee)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ee, ee.Message, "");
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.UNKNOWN_ERROR, "API: SaveUpdate_ItemSetTemplate" + System.Environment.NewLine + ee.Message.ToString());
            }
        }

        public ABGeneral.ABServiceRetObject Display_ItemSetTemplate(string id)
        {
            return FABDataService.Display_ItemSetTemplate(AbMenuMaster.ITEM_SET_TEMPLATE, id);
        }

        #endregion ITEM_SET_TEMPLATE

        #region ITEM_CHALLAN

        /// <summary>
        /// Challans share delivery storage: the call passes the id first and the vtype second to
        /// Display_Delivery.
        /// </summary>
        public ABGeneral.ABServiceRetObject Display_Challan(ABGeneral.AbMenuMaster vtype, string id)
        {
            return FABDataService.Display_Delivery(id, vtype);
        }

        /// <summary>
        /// Saves through SaveUpdate_Delivery with the caller's vtype, so the save is kept apart
        /// from other delivery types only by vtype.
        /// </summary>
        public ABGeneral.ABServiceRetObject SaveUpdate_Challan(ABGeneral.AbMenuMaster vtype, bool is_new_mode, ABGeneral.AbIDelivery info)
        {
            ABGeneral.ABServiceRetObject oret = new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.UNKNOWN_ERROR, "Error");
            try
            {
                APIExtendedData oinfo = ABServer.APIExtendedData.GetExtendedData(oret, false, "");
                if (oinfo == null)
                {
                    return oret;
                }

                return FABDataService.SaveUpdate_Delivery(oinfo, vtype, is_new_mode, info);
            }
            catch (Exception ee)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ee, ee.Message, "");
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.UNKNOWN_ERROR, "API: SaveUpdate_Challan" + System.Environment.NewLine + ee.Message.ToString());
            }
        }

        #endregion ITEM_CHALLAN

        #region INTER_BRANCH

        /// <summary>
        /// Goods issued to another branch and their receipt there share the inter-branch storage,
        /// as challans share the delivery's: display and save go through the InterBranch methods
        /// with the document's vtype.
        /// </summary>
        public ABGeneral.ABServiceRetObject Display_InterBranch(ABGeneral.AbMenuMaster vtype, string id)
        {
            // The FABDataService method takes the id first and the vtype second, the reverse of
            // this method's parameters.
            return FABDataService.Display_InterBranch(id, vtype);
        }

        /// <summary>
        /// Context lookup, then SaveUpdate_InterBranch with the caller's vtype; its result is
        /// returned as is.
        /// </summary>
        public ABGeneral.ABServiceRetObject SaveUpdate_InterBranch(ABGeneral.AbMenuMaster vtype, bool is_new_mode, ABGeneral.AbIInterBranch info)
        {
            ABGeneral.ABServiceRetObject oret = new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.UNKNOWN_ERROR, "Error");
            try
            {
                APIExtendedData oinfo = ABServer.APIExtendedData.GetExtendedData(oret, false, "");
                if (oinfo == null)
                {
                    return oret;
                }

                return FABDataService.SaveUpdate_InterBranch(oinfo, vtype, is_new_mode, info);
            }
            catch (Exception ee)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ee, ee.Message, "");
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.UNKNOWN_ERROR, "API: SaveUpdate_InterBranch" + System.Environment.NewLine + ee.Message.ToString());
            }
        }

        #endregion INTER_BRANCH

        #region ITEM_PRICE

        /// <summary>
        /// Writes an item's sales and purchase rate lists as one batch: both UpdateRateList calls
        /// add commands to the same lstcmd, and one SetData call commits them.
        /// </summary>
        public ABGeneral.ABServiceRetObject UpdateItemPrice(ABGeneral.AbUpdateItemPrice info)
        {

            List<SetDataInfo> lstcmd = new List<SetDataInfo>();
            ABGeneral.ABServiceRetObject oret = new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.UNKNOWN_ERROR, "Error");
            try
            {
                APIExtendedData oinfo = ABServer.APIExtendedData.GetExtendedData(oret, false, "");
                if (oinfo == null)
                {
                    return oret;
                }

                // Sales rates are queued first under ITEM_PRICE_SALES, then purchase rates under
                // ITEM_PRICE_PURCHASE; both use the same item and sub-item ids.
                FABDataService.UpdateRateList(oinfo, info.item_id, info.sub_item_id, info.sales_rate_list, AbMenuMaster.ITEM_PRICE_SALES, lstcmd);
                FABDataService.UpdateRateList(oinfo, info.item_id, info.sub_item_id, info.purchase_rate_list, AbMenuMaster.ITEM_PRICE_PURCHASE, lstcmd);

                // No result of UpdateRateList is checked here, so whatever the two calls queued is
                // written together; a null info throws and is caught below.
                return ABServer.DataAccess.SetData(oinfo, lstcmd);
            }
            catch (Exception ee)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ee, ee.Message, "");
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.UNKNOWN_ERROR, "API: UpdateItemPrice" + System.Environment.NewLine + ee.Message.ToString());
            }
        }

        #endregion ITEM_PRICE

    }

}
