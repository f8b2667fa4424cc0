/*
 * Lists pending parent documents that a new voucher can pull from, and reads the header fields of
 * one chosen parent. It also holds thin service methods for bulk voucher generation, listing an
 * enterprise's users and loading a dashboard widget. Every method with a body works the same way:
 * check its input, fetch APIExtendedData through the reply object, run a query or helper, then
 * return an ABServiceRetObject with the result serialised into JsonDataTable. Errors become a
 * GenericError reply carrying the error text. Thrown exceptions are logged first and then returned
 * the same way.
 */
using System;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ABGeneral;
using System.Reflection;
namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        #region Pull Document
        /// <summary>
        /// Builds a filter of SQL fragments from the document setup, the parent type and the
        /// request, then picks a query by parent type. Each fragment starts with " and ", so the
        /// string is meant to extend an existing condition; it reaches the query as its
        /// ReplaceInQuery parameter. Returns the first table of the result as JSON, or OK with
        /// "LinkageDataNotExist" when nothing matches.
        /// </summary>
        public ABServiceRetObject GetPendingListForPullData(AbMenuMaster current_vtype, string location_id, string voucher_id, string warehouse_id, ABPaymentStageOption payment_stage)
        {
            // retS starts as GenericError "Error" and is returned unchanged on the early exits
            // below, unless GetExtendedData writes into it.
            ABServiceRetObject retS = new ABServiceRetObject(APIReturnCode.GenericError, "Error");

            #region Check Input
            // Only null is rejected here. An empty or non-Guid location_id gets through and is
            // caught later, but only on the multi-location path.
            if (location_id == null) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : location_id");
            if (voucher_id == null) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : voucher_id");
            if (current_vtype == AbMenuMaster.None) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : current_vtype");
            #endregion Check Input

            #region Get Extended Data
            // A null result ends the call with retS as the reply. It must come first, because
            // every later step reads the enterprise, company and setup from ext.
            APIExtendedData ext = APIExtendedData.GetExtendedData(retS, false);
            if (ext == null)
                return retS;
            #endregion Get Extended Data

            #region Get Setup
            // The parent type depends on the current type and on payment_stage. A current type
            // with no parent is rejected before any SQL is built.
            AbIDocumentGeneralConfiguration setup = ServerStatic.GetDocumentSetup(ext, current_vtype);
            AbMenuMaster parent_document = FABDataService.GetParentDocument(ext, current_vtype, payment_stage);
            if (parent_document == AbMenuMaster.None)
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : parent_document");
            // The method goes on only when setup.PullFullDocument() returns true; otherwise the
            // configured option is named in the error text.
            if (setup.PullFullDocument() == false)
                return new ABServiceRetObject(APIReturnCode.GenericError, "Pull Document Option is not valid " + setup.pull_document_option.ToString());
            // The company setup drives the location filter and the inventory setup drives the
            // warehouse filter below.
            AbICompanyGeneralSetup company_setup = ServerStatic.GetCompanyGeneralSetup(ext);
            AbIInventorySetup iInventorySetup = ServerStatic.GetCompanyInventorySetup(ext);
            #endregion Get Setup

            #region Query Filter
            // Fragments are added in this order: expiry, location, warehouse, then the linkage
            // exclusion. Only their presence matters, because all of them are joined by "and".
            string filter = "";
            // Both ids pass through EscapeSqlValue before being spliced into the quoted literals
            // below.
            location_id = EscapeSqlValue(location_id);
            warehouse_id = EscapeSqlValue(warehouse_id);

            // Parent Document Expire
            int daysToExpire = setup.parent_document_auto_expiring_days;
            // With no expiry configured, a GRN pulled from a Purchase still gets a 90-day window.
            // Every other pair with zero days gets no date limit.
            if ((daysToExpire == 0) && (current_vtype == AbMenuMaster.GRN) && (parent_document == AbMenuMaster.Purchase))
                daysToExpire = 90;
            // Example: with 30 days, only parents whose vdate falls within the last 30 days from
            // now() are listed.
            if (daysToExpire > 0)
            {
                // Two dialects express the same cut-off. date_add(now(), interval -N day) is used
                // normally, and DateAdd('d', -N, now()) when offlineparameters reports MDB data
                // mode.
                if (offlineparameters.isMDBDataModeforService() == false)
                    filter += " and parent.vdate >= date_add(now(), interval -" + daysToExpire + " day) ";
                else
                    filter += " and parent.vdate >= DateAdd('d', -" + daysToExpire + ", now()) ";
            }


            // A POS invoice matches its parent by counter_id against location_id. No Guid check is
            // made here, and the multi-location branch is skipped.
            if (current_vtype == AbMenuMaster.POSInvoice)
                filter += " and parent.counter_id = '" + location_id + "'";
            else if (company_setup.is_multi_location && setup.skip_location_filter == false)
            {
                // When locations are filtered, a location_id that converts to Guid.Empty is
                // rejected rather than matching nothing.
                if (ABConvert.ToGuid(location_id) == Guid.Empty)
                    return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : location_id");
                // An interbranch challan or receipt is pulled at the receiving end, so it matches the
                // parent's destination location, not its issuing branch.
                if (current_vtype == AbMenuMaster.InterbranchChallan || current_vtype == AbMenuMaster.InterBranchReceipt)
                    filter += " and parent.to_location_id = '" + location_id + "'";
                else
                    filter += " and parent.branch_id = '" + location_id + "'";
            }
            // The destination warehouse filter applies only to interbranch challans and receipts, and only when
            // more than one warehouse is managed.
            if (iInventorySetup.manage_warehouse_option != ABWarehouseOption.SingleWarehouse && (current_vtype == AbMenuMaster.InterbranchChallan || current_vtype == AbMenuMaster.InterBranchReceipt))
                filter += " and parent.to_warehouse_id = '" + warehouse_id + "'";
            // voucher_id is rewritten in the Guid text form returned by ABConvert.ToGuid. It
            // serves in both linkage clauses to ignore rows written by the voucher being edited,
            // so that voucher still sees the parents it already pulled.
            voucher_id = ABConvert.ToGuid(voucher_id).ToString();
            // PartialSingle hides a parent once any other voucher of the current type has a
            // tr_linkage row against it. So a parent can be pulled into only one voucher of that
            // type.
            if (setup.pull_document_option == AbPullDocumentOption.PartialSingle)
                filter += " and parent.id not in (select parent_vid from tr_linkage where enterprise_id = '" + ext.enterprise_id + "' and company_id = '" + ext.company_id +
                    "' and vtype = " + current_vtype.GetHashCode() + " and vid <> '" + voucher_id + "') ";
            else if (setup.pull_document_option == AbPullDocumentOption.PartialMulti
                && parent_document != AbMenuMaster.Lead)
            {
                // PartialMulti keeps a parent while at least one of its detail lines still has
                // quantity left. Lead parents are exempt, and a blank table name adds no quantity
                // filter at all.
                string table_name = FABUtilityService.GetTableName(parent_document, true);
                if (!string.IsNullOrWhiteSpace(table_name))
                {
                    // Remaining quantity is detail qty minus the qty other vouchers linked to that
                    // detail. Example: qty 10 with 4 and 6 linked leaves 0, so the parent is
                    // hidden; with 7 linked, 3 remain and it stays. The MDB form uses val(sum &
                    // '') in place of IFNULL, so a missing sum counts as zero.
                    if (offlineparameters.isMDBDataModeforService() == false)
                        filter += " and parent.id in (select vid " +
                          " from " + table_name + " parent_detail " +
                          " where enterprise_id = '" + ext.enterprise_id + "' and company_id = '" + ext.company_id + "' " +
                          " and vtype = " + parent_document.GetHashCode() +
                            " and qty - IFNULL((select sum(qty) from tr_linkage where enterprise_id = '" + ext.enterprise_id +
                          "' and company_id = '" + ext.company_id + "' and vtype = " + current_vtype.GetHashCode() +
                          " and parent_detail_id = parent_detail.id and vid <> '" + voucher_id + "'), 0) > 0) ";
                    else
                        filter += " and parent.id in (select vid " +
                          " from " + table_name + " parent_detail " +
                          " where enterprise_id = '" + ext.enterprise_id + "' and company_id = '" + ext.company_id + "' " +
                          " and vtype = " + parent_document.GetHashCode() +
                            " and qty - val((select sum(qty) from tr_linkage where enterprise_id = '" + ext.enterprise_id +
                          "' and company_id = '" + ext.company_id + "' and vtype = " + current_vtype.GetHashCode() +
                          " and parent_detail_id = parent_detail.id and vid <> '" + voucher_id + "') & '') > 0) ";
                }
            }
            #endregion Query Filter

            #region Query
            // Only the query run and the result handling below are inside the try; the input
            // checks and filter building above run outside it.
            try
            {
                DataSet ds = null;
                string error = "";
                // Parent types are grouped onto one query subtype per family. All branches pass
                // the same four parameters in the same order: enterprise, company, parent vtype
                // number, filter.
                switch (parent_document)
                {
                    // GetHashCode on the enum supplies the vtype number that the query compares
                    // with the stored vtype.
                    case AbMenuMaster.Lead:
                        ds = DataAccess.GetData(ext, DatabaseType.Online, DataAccess.GetQuerySubType.GetLinkageLead_FullDocument, out error
                            , new QueryParamML(ParamTypeML.Guid, ext.enterprise_id)
                            , new QueryParamML(ParamTypeML.Guid, ext.company_id)
                            , new QueryParamML(ParamTypeML.Int, parent_document.GetHashCode())
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, filter));
                        break;
                    case AbMenuMaster.Estimate:
                        ds = DataAccess.GetData(ext, DatabaseType.Online, DataAccess.GetQuerySubType.GetLinkageEstimate_FullDocument, out error
                            , new QueryParamML(ParamTypeML.Guid, ext.enterprise_id)
                            , new QueryParamML(ParamTypeML.Guid, ext.company_id)
                            , new QueryParamML(ParamTypeML.Int, parent_document.GetHashCode())
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, filter));
                        break;
                    case AbMenuMaster.Requisition:
                        ds = DataAccess.GetData(ext, DatabaseType.Online, DataAccess.GetQuerySubType.GetLinkageRequisition_FullDocument, out error
                            , new QueryParamML(ParamTypeML.Guid, ext.enterprise_id)
                            , new QueryParamML(ParamTypeML.Guid, ext.company_id)
                            , new QueryParamML(ParamTypeML.Int, parent_document.GetHashCode())
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, filter));
                        break;
                    case AbMenuMaster.InternalRequisition:
                    // Internal requisitions and the three order types share the order query.
                    case AbMenuMaster.Order:
                    case AbMenuMaster.SalesOrder:
                    case AbMenuMaster.PurchaseOrder:
                        ds = DataAccess.GetData(ext, DatabaseType.Online, DataAccess.GetQuerySubType.GetLinkageOrder_FullDocument, out error
                            , new QueryParamML(ParamTypeML.Guid, ext.enterprise_id)
                            , new QueryParamML(ParamTypeML.Guid, ext.company_id)
                            , new QueryParamML(ParamTypeML.Int, parent_document.GetHashCode())
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, filter));
                        break;
                    // Dispatch, challan, received material and GRN parents share the dispatch
                    // query.
                    case AbMenuMaster.Dispatch:
                    case AbMenuMaster.Challan:
                    case AbMenuMaster.ReceivedMaterial:
                    case AbMenuMaster.GRN:
                        ds = DataAccess.GetData(ext, DatabaseType.Online, DataAccess.GetQuerySubType.GetLinkageDispatch_FullDocument, out error
                            , new QueryParamML(ParamTypeML.Guid, ext.enterprise_id)
                            , new QueryParamML(ParamTypeML.Guid, ext.company_id)
                            , new QueryParamML(ParamTypeML.Int, parent_document.GetHashCode())
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, filter));
                        break;
                    // All five invoice and purchase parent types read through the invoice query.
                    case AbMenuMaster.Invoice:
                    case AbMenuMaster.Cash_Invoice:
                    case AbMenuMaster.Cash_Purchase_Invoice:
                    case AbMenuMaster.Purchase:
                    case AbMenuMaster.ServiceBill:
                        ds = DataAccess.GetData(ext, DatabaseType.Online, DataAccess.GetQuerySubType.GetLinkageInvoice_FullDocument, out error
                            , new QueryParamML(ParamTypeML.Guid, ext.enterprise_id)
                            , new QueryParamML(ParamTypeML.Guid, ext.company_id)
                            , new QueryParamML(ParamTypeML.Int, parent_document.GetHashCode())
                            , new QueryParamML(ParamTypeML.ReplaceInQuery, filter));
                        break;
                    // Delivery orders and debit/credit notes use the interbranch query.
                    case AbMenuMaster.DeliveryOrder:
                    case AbMenuMaster.DebitCredit:
                        ds = DataAccess.GetData(ext, DatabaseType.Online, DataAccess.GetQuerySubType.GetLinkageInterbranch_FullDocument, out error
                        , new QueryParamML(ParamTypeML.Guid, ext.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, ext.company_id)
                        , new QueryParamML(ParamTypeML.Int, parent_document.GetHashCode())
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, filter));
                        break;
                    case AbMenuMaster.POSOrder:
                        ds = DataAccess.GetData(ext, DatabaseType.Online,
                        DataAccess.GetQuerySubType.GetLinkagePOSOrder_FullDocument, out error
                        , new QueryParamML(ParamTypeML.Guid, ext.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, ext.company_id)
                        , new QueryParamML(ParamTypeML.Int, parent_document.GetHashCode())
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, filter));
                        break;
                    case AbMenuMaster.ProductionIssueMaterial:
                    case AbMenuMaster.ProductionReceivedMaterial:
                        ds = DataAccess.GetData(ext, DatabaseType.Online, DataAccess.GetQuerySubType.GetLinkageProductionFloorMaterial_FullDocument, out error
                        , new QueryParamML(ParamTypeML.Guid, ext.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, ext.company_id)
                        , new QueryParamML(ParamTypeML.Int, parent_document.GetHashCode())
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, filter));
                        break;
                    case AbMenuMaster.Material:
                        ds = DataAccess.GetData(ext, DatabaseType.Online, DataAccess.GetQuerySubType.GetLinkageMaterial_FullDocument, out error
                        , new QueryParamML(ParamTypeML.Guid, ext.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, ext.company_id)
                        , new QueryParamML(ParamTypeML.Int, parent_document.GetHashCode())
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, filter));
                        break;
                    // The four assembly and loose note and sheet types share the jobwork query.
                    case AbMenuMaster.AssemblyNote:
                    case AbMenuMaster.LooseIssueNote:
                    case AbMenuMaster.AssemblySheet:
                    case AbMenuMaster.LooseSheet:
                        ds = DataAccess.GetData(ext, DatabaseType.Online, DataAccess.GetQuerySubType.GetLinkageJobwork_FullDocument, out error
                        , new QueryParamML(ParamTypeML.Guid, ext.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, ext.company_id)
                        , new QueryParamML(ParamTypeML.Int, parent_document.GetHashCode())
                        , new QueryParamML(ParamTypeML.ReplaceInQuery, filter));
                        break;
                    // A parent type with no query here returns retS, which is still the
                    // GenericError "Error" reply.
                    default:
                        return retS;
                }

                // The error text is checked before the data set, so a failed query is never
                // reported as "no data".
                if (!string.IsNullOrWhiteSpace(error))
                    return new ABServiceRetObject(APIReturnCode.GenericError, error);
                else if (ABConvert.IsEmptyDataSet(ds))
                    return new ABServiceRetObject(APIReturnCode.OK, "LinkageDataNotExist");
                else
                {
                    // Only the first table is returned. Any further tables in the data set are
                    // dropped.
                    retS.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                    return AbGeneralFunction.ReturnOK(retS);
                }
            }
            catch (Exception ex)
            {
                // The logged exception carries the current method; the reply names the API and
                // repeats the exception message.
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.GenericError, "API: GetPendingListForPullData" + Environment.NewLine + ex.Message.ToString());
            }
            #endregion Query
        }

        #endregion Pull Document

        #region Pull Header Info
        /// <summary>
        /// Reads one parent row by id and copies its header, miscellaneous charge, shipping and
        /// e-way fields into an AbDocumentHeaderInfo, which is returned as JSON. The table read
        /// depends on the parent's menu group.
        /// </summary>
        public ABServiceRetObject GetHeaderInfo(string top1_parent_id, AbMenuMaster parent_vtype)
        {
            #region Check Input
            // Only null is rejected. Any other text is escaped and matched against p.id, and finds
            // nothing if it is not an id.
            if (top1_parent_id == null) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : top1_parent_id");
            if (parent_vtype == AbMenuMaster.None) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : parent_vtype");
            #endregion Check Input

            // Unlike the method above, the input checks here run before retS is created.
            ABServiceRetObject retS = new ABServiceRetObject(APIReturnCode.GenericError, "Error");

            try
            {
                #region Get Extended Data
                APIExtendedData ext = APIExtendedData.GetExtendedData(retS, false);
                if (ext == null)
                    return retS;
                #endregion Get Extended Data
                string error = string.Empty;

                // Each case selects the same column names, with constants such as '' or 0 standing
                // in for columns its table lacks. That lets the row-reading code below read every
                // column the same way for all groups.
                AbMenuGroup menu_group = ABConvertBusiness.GetMenuGroup(parent_vtype);
                // A group that no case lists leaves this empty Query in place, and whatever
                // GetMisc returns for it decides the reply.
                Query query = new Query("", "");
                AbDocumentHeaderInfo info = new AbDocumentHeaderInfo();
                top1_parent_id = EscapeSqlValue(top1_parent_id);
                switch (menu_group)
                {
                    // Only the order query selects advance and bill_amount. It also returns blank
                    // e-way fields, since tr_order is not joined to any e-way columns.
                    case AbMenuGroup.Order:
                        query = new Query(@"select p.udf1, p.udf2, p.udf3, p.udf4, p.udf5, p.misc1_rate, p.misc1_value, p.misc2_rate, p.misc2_value, p.misc3_rate, p.misc3_value, 
 p.destination, p.shipping_mode, p.shipping_company_id, mst_transporter.name as shipping_company_name, p.shipping_tracking_no, p.shipping_date, p.shipping_charges, p.vehicle_no, p.shipping_charge_type, p.document_through, p.port_of_landing, 
 p.port_of_discharge, p.no_of_packet, p.weight, p.salesman_id, '' as eway_bill_no, null as eway_bill_date, null as eway_valid_upto, null as eway_cancel_date, p.ref_no, p.ref_date, p.shipping_address_id, p.shipping_address, p.advance, p.bill_amount, p.payment_term_id, 
 p.tax_style 
 from tr_order p 
 LEFT OUTER JOIN mst_transporter on mst_transporter.id = p.shipping_company_id 
 where p.enterprise_id = '" + ext.enterprise_id + "' and p.company_id = '" + ext.company_id + "' and p.id = '" + top1_parent_id + "'");
                        break;
                    // Delivery takes payment_term_id from the party master through a left join,
                    // not from the delivery row. The second string is the same query with the
                    // joins nested in parentheses.
                    case AbMenuGroup.Delivery:
                        query = new Query(@"select p.udf1, p.udf2, p.udf3, p.udf4, p.udf5, p.misc1_rate, p.misc1_value, p.misc2_rate, p.misc2_value, p.misc3_rate, p.misc3_value, 
 p.destination, p.shipping_mode, p.shipping_company_id, mst_transporter.name as shipping_company_name, p.shipping_tracking_no, p.shipping_date, p.shipping_charges, p.vehicle_no, p.shipping_charge_type, p.document_through, p.port_of_landing, 
 p.port_of_discharge, p.no_of_packet, p.weight, p.salesman_id, p.eway_bill_no, p.eway_bill_date, p.eway_valid_upto, p.eway_cancel_date, p.ref_no, p.ref_date, p.shipping_address_id, p.shipping_address, mst_party.payment_term_id, 
 p.tax_style 
 from tr_delivery p 
 left outer join mst_party on mst_party.id = p.party_id 
 LEFT OUTER JOIN mst_transporter on mst_transporter.id = p.shipping_company_id 
 where p.enterprise_id = '" + ext.enterprise_id + "' and p.company_id = '" + ext.company_id + "' and p.id = '" + top1_parent_id + "'", @" select p.udf1, p.udf2, p.udf3, p.udf4, p.udf5, p.misc1_rate, p.misc1_value, p.misc2_rate, p.misc2_value, p.misc3_rate, p.misc3_value, 
 p.destination, p.shipping_mode, p.shipping_company_id, mst_transporter.name as shipping_company_name, p.shipping_tracking_no, p.shipping_date, p.shipping_charges, p.vehicle_no, p.shipping_charge_type, p.document_through, p.port_of_landing, 
 p.port_of_discharge, p.no_of_packet, p.weight, p.salesman_id, p.eway_bill_no, p.eway_bill_date, p.eway_valid_upto, p.eway_cancel_date, p.ref_no, p.ref_date, p.shipping_address_id, p.shipping_address, mst_party.payment_term_id, 
 p.tax_style 
 from ((tr_delivery p 
 left outer join mst_party on mst_party.id = p.party_id) 
 LEFT OUTER JOIN mst_transporter on mst_transporter.id = p.shipping_company_id) 
 where p.enterprise_id = '" + ext.enterprise_id + "' and p.company_id = '" + ext.company_id + "' and p.id = '" + top1_parent_id + "'");
                        break;
                    // Invoices read payment_term_id from the invoice row itself.
                    case AbMenuGroup.Invoice:
                        query = new Query(@"select p.udf1, p.udf2, p.udf3, p.udf4, p.udf5, p.misc1_rate, p.misc1_value, p.misc2_rate, p.misc2_value, p.misc3_rate, p.misc3_value, 
 p.destination, p.shipping_mode, p.shipping_company_id, mst_transporter.name as shipping_company_name, p.shipping_tracking_no, p.shipping_date, p.shipping_charges, p.vehicle_no, p.shipping_charge_type, p.document_through, p.port_of_landing, 
 p.port_of_discharge, p.no_of_packet, p.weight, p.salesman_id, p.eway_bill_no, p.eway_bill_date, p.eway_valid_upto, p.eway_cancel_date, p.ref_no, p.ref_date, p.shipping_address_id, p.shipping_address, p.payment_term_id, 
 p.tax_style 
 from tr_invoice p 
 LEFT OUTER JOIN mst_transporter on mst_transporter.id = p.shipping_company_id 
 where p.enterprise_id = '" + ext.enterprise_id + "' and p.company_id = '" + ext.company_id + "' and p.id = '" + top1_parent_id + "'");
                        break;
                    // Estimates have no logistics data, so every shipping and e-way column is a
                    // constant.
                    case AbMenuGroup.Estimate:
                        query = new Query(@"select p.udf1, p.udf2, p.udf3, p.udf4, p.udf5, p.misc1_rate, p.misc1_value, p.misc2_rate, p.misc2_value, p.misc3_rate, p.misc3_value, 
 '' as destination, 0 as shipping_mode, null as shipping_company_id, '' as shipping_company_name, '' as shipping_tracking_no, null as shipping_date, 0 as shipping_charges, '' as vehicle_no, 0 as shipping_charge_type, '' as document_through, '' as port_of_landing, 
 '' as port_of_discharge, 0 as no_of_packet, 0 as weight, p.salesman_id, '' as eway_bill_no, null as eway_bill_date, null as eway_valid_upto, null as eway_cancel_date, p.ref_no, p.ref_date, p.shipping_address_id, p.shipping_address, p.payment_term_id, 
 p.tax_style 
 from tr_estimate p 
 where p.enterprise_id = '" + ext.enterprise_id + "' and p.company_id = '" + ext.company_id + "' and p.id = '" + top1_parent_id + "'");
                        break;
                    // Jobwork keeps its shipping columns, but the charge, salesman, payment term
                    // and tax style values are constants.
                    case AbMenuGroup.JobWork:
                        query = new Query(@"select p.udf1, p.udf2, p.udf3, p.udf4, p.udf5, 0 as misc1_rate, 0 as misc1_value, 0 as misc2_rate, 0 as misc2_value, 0 as misc3_rate, 0 as misc3_value, 
 p.destination, p.shipping_mode, p.shipping_company_id, mst_transporter.name as shipping_company_name, p.shipping_tracking_no, p.shipping_date, p.shipping_charges, p.vehicle_no, p.shipping_charge_type, p.document_through, p.port_of_landing, 
 p.port_of_discharge, p.no_of_packet, p.weight, null as salesman_id, p.eway_bill_no, p.eway_bill_date, p.eway_valid_upto, p.eway_cancel_date, p.ref_no, p.ref_date, p.shipping_address_id, p.shipping_address, null as payment_term_id, 
 0 as tax_style 
 from tr_jobwork p 
 LEFT OUTER JOIN mst_transporter on mst_transporter.id = p.shipping_company_id 
 where p.enterprise_id = '" + ext.enterprise_id + "' and p.company_id = '" + ext.company_id + "' and p.id = '" + top1_parent_id + "'");
                        break;
                    // Production floor material supplies only the udf columns and the reference
                    // number and date; the rest are constants.
                    case AbMenuGroup.Produce:
                        query = new Query(@"select p.udf1, p.udf2, p.udf3, p.udf4, p.udf5, 0 as misc1_rate, 0 as misc1_value, 0 as misc2_rate, 0 as misc2_value, 0 as misc3_rate, 0 as misc3_value, 
 '' as destination, '' as shipping_mode, null as shipping_company_id, '' as shipping_company_name, '' as shipping_tracking_no, null as shipping_date, 0 as shipping_charges, '' as vehicle_no, 0 as shipping_charge_type, '' as document_through, '' as port_of_landing, 
 '' as port_of_discharge, 0 as no_of_packet, 0 as weight, null as salesman_id, '' as eway_bill_no, null as eway_bill_date, null as eway_valid_upto, null as eway_cancel_date, p.ref_no, p.ref_date, null as shipping_address_id, '' as shipping_address, null as payment_term_id, 
 0 as tax_style 
 from tr_production_floor_material p 
 where p.enterprise_id = '" + ext.enterprise_id + "' and p.company_id = '" + ext.company_id + "' and p.id = '" + top1_parent_id + "'");
                        break;
                }

                // The trailing true argument is passed through to GetMisc as given.
                DataSet ds = FABDataService.GetMisc(ext, query, DatabaseType.Online, out error, true);
                if (!string.IsNullOrWhiteSpace(error))
                    return new ABServiceRetObject(APIReturnCode.GenericError, error);
                // An unknown id gives DataNotFound rather than an OK reply with empty data.
                if (ABConvert.IsEmptyDataSet(ds))
                    return new ABServiceRetObject(APIReturnCode.DataNotFound, "No Record Found");

                // Only the first row is read, since the query matches a single id.
                DataRow row = ds.Tables[0].Rows[0];
                info.udf1 = ABConvert.ToString(row["udf1"]);
                info.udf2 = ABConvert.ToString(row["udf2"]);
                info.udf3 = ABConvert.ToString(row["udf3"]);
                info.udf4 = ABConvert.ToString(row["udf4"]);
                info.udf5 = ABConvert.ToString(row["udf5"]);
                info.salesman_id = ABConvert.ToString(row["salesman_id"]);
                info.payment_term_id = ABConvert.ToString(row["payment_term_id"]);
                // The stored integer is cast straight to ABTaxStyle. Groups that select the
                // constant 0 get the enum's zero value.
                info.tax_style = (ABTaxStyle)ABConvert.ToInt32(row["tax_style"]);
                info.ref_no = ABConvert.ToString(row["ref_no"]);
                info.ref_date = ABConvert.ToDateTimeString(row["ref_date"]);
                info.misc1_rate = ABConvert.ToDouble(row["misc1_rate"]);
                info.misc1_value = ABConvert.ToDouble(row["misc1_value"]);
                info.misc2_rate = ABConvert.ToDouble(row["misc2_rate"]);
                info.misc2_value = ABConvert.ToDouble(row["misc2_value"]);
                info.misc3_rate = ABConvert.ToDouble(row["misc3_rate"]);
                info.misc3_value = ABConvert.ToDouble(row["misc3_value"]);
                info.shipping_address_id = ABConvert.ToString(row["shipping_address_id"]);
                info.shipping_address = ABConvert.ToString(row["shipping_address"]);

                info.logistic.destination = ABConvert.ToString(row["destination"]);
                info.logistic.shipping_mode = ABConvert.ToInt32(row["shipping_mode"]);
                // The transporter id and its joined name are stored together. The name comes back
                // null when no transporter row matches, because the join is an outer join.
                info.logistic.shipping_company.SetValue(ABConvert.ToString(row["shipping_company_id"]), ABConvert.ToString(row["shipping_company_name"]));
                info.logistic.shipping_tracking_no = ABConvert.ToString(row["shipping_tracking_no"]);
                // The date fields go through ToDateTime before formatting, while ref_date above is
                // passed straight to ToDateTimeString.
                info.logistic.shipping_date = ABConvert.ToDateTimeString(ABConvert.ToDateTime(row["shipping_date"]));
                info.logistic.shipping_charges = ABConvert.ToDouble(row["shipping_charges"]);
                info.logistic.vehicle_no = ABConvert.ToString(row["vehicle_no"]);
                info.logistic.shipping_charge_type = ABConvert.ToInt32(row["shipping_charge_type"]);
                info.logistic.document_through = ABConvert.ToString(row["document_through"]);
                info.logistic.port_of_landing = ABConvert.ToString(row["port_of_landing"]);
                info.logistic.port_of_discharge = ABConvert.ToString(row["port_of_discharge"]);
                info.logistic.no_of_packet = ABConvert.ToInt32(row["no_of_packet"]);
                info.logistic.weight = ABConvert.ToDouble(row["weight"]);
                info.logistic.eway_bill_no = ABConvert.ToString(row["eway_bill_no"]);
                info.logistic.eway_bill_date = ABConvert.ToDateTimeString(ABConvert.ToDateTime(row["eway_bill_date"]));
                info.logistic.eway_valid_upto = ABConvert.ToDateTimeString(ABConvert.ToDateTime(row["eway_valid_upto"]));
                info.logistic.eway_cancel_date = ABConvert.ToDateTimeString(ABConvert.ToDateTime(row["eway_cancel_date"]));

                // Only the order query has these two columns. Reading them for another group would
                // throw on the missing column, and the catch would turn that into a GenericError.
                if (menu_group == AbMenuGroup.Order)
                {
                    info.advance = ABConvert.ToDouble(row["advance"]);
                    info.bill_amount = ABConvert.ToDouble(row["bill_amount"]);
                }

                // The whole info object, logistics included, is serialised as the reply payload.
                retS.JsonDataTable = ABConvert.ClassToJson(info);
                return AbGeneralFunction.ReturnOK(retS);
            }
            catch (Exception ex)
            {
                // Failures in the query, the column reads or the serialisation all end here with
                // the message attached.
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.GenericError, "API: GetHeaderInfo" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion Pull Header Info
        #region GenerateBulkVoucher_PullFromOtherCompany
        /// <summary>
        /// Passes the request straight to FABDataService with no input check or extended-data
        /// lookup of its own.
        /// </summary>
        public ABServiceRetObject GenerateBulkVoucher_PullFromOtherCompany(AbIGenerateBulkVoucher_PullFromOtherCompany info)
        {
            return FABDataService.GenerateBulkVoucher_PullFromOtherCompany(info);
        }
        #endregion GenerateBulkVoucher_PullFromOtherCompany

        #region User
        /// <summary>
        /// Lists the users of the caller's enterprise, filtered by enterprise_id only.
        /// </summary>
        public ABServiceRetObject GetAllUserForEnterprise()
        {
            ABServiceRetObject retS = new ABServiceRetObject(APIReturnCode.GenericError, "Error");
            try
            {
                #region Get Extended Data
                APIExtendedData ext = APIExtendedData.GetExtendedData(retS, false);
                if (ext == null)
                    return retS;
                #endregion Get Extended Data
                string error = string.Empty;
                // This query reads the Static database, unlike the Online reads above.
                DataSet ds = DataAccess.GetData(ext, DatabaseType.Static, DataAccess.GetQuerySubType.GetAllUserForEnterprise, out error
                     , new QueryParamML(ParamTypeML.Guid, ext.enterprise_id)
                   );
                // An empty result gives OK with an empty message and no JsonDataTable, so callers
                // must treat a missing payload as no users.
                if (!string.IsNullOrWhiteSpace(error))
                    return new ABServiceRetObject(APIReturnCode.GenericError, error);
                else if (ABConvert.IsEmptyDataSet(ds))
                    return new ABServiceRetObject(APIReturnCode.OK, "");
                else
                {
                    // The first table of users is returned as JSON.
                    retS.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                    return AbGeneralFunction.ReturnOK(retS);
                }
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.GenericError, "API: GetAllUserForEnterprise" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion User

        #region Dashboard
        /// <summary>
        /// Returns one dashboard widget, computed by FABDataService from the widget type, the
        /// filter and the branch setting.
        /// </summary>
        public ABServiceRetObject GetDashboardWidgetDataNew(AbDashboardWidgetType widget_type, AbIDashboardFilter filter)
        {
            // This maintenance check runs before any input check. While it is on, the call still
            // returns OK, with an empty AbDashboardItem as the payload and a notice as the
            // message.
            if (FABDataService.StopAdvanceOperation(AdvanceOperationType.Dashboard))
                return new ABServiceRetObject(APIReturnCode.OK, "Dashboard Operation under maintenance, will come back soon", ABConvert.ClassToJson(new AbDashboardItem()), "");

            ABServiceRetObject retS = new ABServiceRetObject(APIReturnCode.GenericError, "Error");
            // A null filter is rejected only after the maintenance check, so during maintenance
            // even a null filter gets an OK reply.
            if (filter == null) return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : filter");
            string error = string.Empty;

            try
            {
                #region Get Extended Data
                APIExtendedData ext = APIExtendedData.GetExtendedData(retS, false);
                if (ext == null)
                    return retS;
                #endregion Get Extended Data

                #region Is Subscription Expired
                // An expired subscription returns its own code, and no widget data is computed.
                if (FABDataService.IsSubscriptionExpired(ext))
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                #endregion Is Subscription Expired

                #region Widget
                // The value from GetSkipBranchID is passed unchanged into the widget query as
                // with_branch_id.
                string with_branch_id = FABDataService.GetSkipBranchID(ext);
                // The helper reports failure through error, and any error text takes priority over
                // the returned widget.
                AbDashboardItem widget = FABDataService.GetDashboardWidgetDataNew(ext, widget_type, filter, with_branch_id, out error);
                if (!string.IsNullOrWhiteSpace(error))
                    return new ABServiceRetObject(APIReturnCode.GenericError, error);
                retS.JsonDataTable = ABConvert.ClassToJson(widget);
                return AbGeneralFunction.ReturnOK(retS);
                #endregion Widget
            }
            catch (Exception ex)
            {
                // The widget type is added to both the log entry and the reply, so a failure can
                // be traced to the widget that caused it.
                ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), ex, "widget_type: " + widget_type.ToString() + ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.GenericError, "API: GetDashboardWidgetDataNew widget_type " + widget_type.ToString() +
                    Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion Dashboard
    }
}
