/*
 * Deletes one record, chosen by menu type and id, after a chain of checks that can each stop the
 * delete with its own return code and message. Delete_Document first maps the menu type to a
 * delete query. It then loads the request context, subscription status and user rights, and
 * branches by workflow type: vouchers run linkage, outstanding, POS and PDC checks, masters run
 * default and reference checks, and other types go straight on. Apart from the ledger parent-tag
 * update after a successful commit, every write is appended to one db_operations list and handed
 * to DataAccess.SetData once. This includes stock reversal, attribute cleanup and the edit log.
 * The locals ds, SQLString, vno and ret_value are reused across steps, so each step sees what the
 * previous call left behind.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web.Configuration;
using System.ServiceModel.Web;
using System.ServiceModel;
using ABGeneral;

namespace ABServer
{
    internal static partial class FABDataService
    {
        /// <summary>
        /// Deletes one record of the given menu type for the caller's enterprise and company. It
        /// first checks input, subscription and rights, then runs type-specific "still in use"
        /// checks. It collects every write in db_operations and commits them in a single SetData
        /// call. The first failed check returns its own code and message, and nothing is written.
        /// Any exception is logged and returned as DeleteFailed.
        /// </summary>
        internal static ABGeneral.ABServiceRetObject Delete_Document(ABGeneral.AbMenuMaster master_type, string id, string remark, bool delete_only = false)
        {
            // Only null is rejected here. An empty or whitespace id passes this test, reaches the
            // lookups below and is passed as it stands to the delete queries.
            if (id == null)
            {
                // This result is built before any context is loaded, so a null id causes no
                // database call and no logging.
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Invalid Input : id");
            }

            // A caller can ask for delete_only by prefixing the id with this marker. Replace
            // strips every occurrence of the marker, not only the leading one. The flag then skips
            // the reference checks, the VNo lookup and the edit log below.
            if (id.StartsWith("delete_only=true"))
            {
                // Example: "delete_only=trueA1" becomes "A1". The sql_id escape further down is
                // built from this stripped value, so the marker never reaches any SQL text.
                id = id.Replace("delete_only=true", "");
                // The marker can only turn the flag on. A caller passing delete_only = true gets
                // the same behaviour without the prefix, and nothing in this method turns the flag
                // off again.
                delete_only = true;
            }

            // None means no delete query exists for this menu type. Such types are rejected before
            // any database access.
            DataAccess.SetQuerySubType quert_type = GetDeleteQueryType(master_type);
            // quert_type is read again near the end, where it decides which shape of delete
            // operation is queued. Later steps therefore depend on the value computed here.
            if (quert_type == DataAccess.SetQuerySubType.None)
            {
                // This test and the GetDeleteQueryType call run before the try block. An exception
                // thrown by that call reaches the caller instead of being turned into DeleteFailed
                // by the catch below.
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.DeleteFailed, "Delete Query not defined");
            }

            // This default DeleteFailed object is handed to GetExtendedData. The call may fill it
            // in, and it is what gets returned when no extended data is found.
            ABGeneral.ABServiceRetObject ret_value = new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.DeleteFailed, "Error");
            // Operations are appended in this order: voucher rows and stock reversal, the main
            // delete, the import log removal, the Employee or Users operation, attribute cleanup,
            // and finally the edit log.
            List<SetDataInfo> db_operations = new List<SetDataInfo>();

            // vno is the label handed to SaveEditLog. It holds a voucher number for vouchers and a
            // display name for masters. It stays empty for other workflow types, under
            // delete_only, and whenever a lookup finds no row.
            string vno = string.Empty;
            // sql_id is used only where SQL text is built by concatenation, as in GetMisc and the
            // inline selects. Calls that pass QueryParamML use the raw id.
            string sql_id = MySql.Data.MySqlClient.MySqlHelper.EscapeString(id);
            // Everything from here to the commit runs inside one try. An exception from a lookup,
            // a column read, a conversion or SetData ends in the catch at the bottom.
            try
            {
                // extended_data supplies enterprise_id and company_id, which are the first two
                // parameters of most queries and queued operations below.
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(ret_value, false);
                if (extended_data == null)
                { return ret_value; }

                // The subscription check comes before the rights check, so an expired subscription
                // is reported even to a user who also lacks delete rights.
                if (IsSubscriptionExpired(extended_data))
                { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.SubscriptionExpired, "SubscriptionExpired"); }

                // ret_value is replaced by the permission result here. Later bare "return
                // ret_value" statements return that object.
                ret_value = FABConfigurationService.CheckForUserPermission(extended_data, master_type, ABGeneral.AbDocumentRightBasedAction.Delete);
                // Any code other than Success stops the delete, and the permission result goes
                // back to the caller unchanged, message included.
                if (ret_value.ReturnCode != ABGeneral.APIReturnCode.Success)
                { return ret_value; }

                // cgs is read in only two places below: parent_company_id for the item group
                // check, and is_multi_location for opening bill deletes.
                ABGeneral.AbICompanyGeneralSetup cgs = ServerStatic.GetCompanyGeneralSetup(extended_data);

                // SQLString is an out parameter of every GetData, GetMisc and GetMiscParam call,
                // so at any point it reflects only the most recent query.
                string SQLString = string.Empty;
                // ds is shared by every check. A step that skips its query leaves the previous
                // dataset in ds, which matters for the name lookup near the end of the master
                // branch.
                DataSet ds = null;
                // The menu type decides the branch. Vouchers get linkage and stock handling,
                // masters get reference checks and a name lookup, and other types go straight to
                // the delete.
                var workflow_type = ABGeneral.ABConvertBusiness.ToWorkFlowType((int)master_type);
                // Only the Voucher branch runs under delete_only. The Master branch requires
                // delete_only to be false, and other workflow types run neither branch before the
                // final delete is queued.
                if (workflow_type == AbMenuWorkFlowType.Voucher)
                {
                    // With delete_only, a voucher skips all linkage, outstanding, POS and PDC
                    // checks. The transaction rows, extension rows and stock reversal below are
                    // still queued.
                    if (!delete_only)
                    {
                        // Linkage is looked up only for GUID ids. Any row found means another
                        // voucher links to this one, and its type, number and date are reported.
                        if (ABGeneral.AbValidateData.IsValidGUID(id))
                        {
                            // The id is bound as a Guid parameter here. The IsValidGUID test above
                            // ensures only GUID-shaped ids reach this call; other ids skip the
                            // linkage check entirely.
                            ds = DataAccess.GetData(extended_data, ABGeneral.DatabaseType.Online, DataAccess.GetQuerySubType.IsVoucherExistInLinkage, out SQLString,
                                new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.Guid, id));
                            // In this file a non-empty SQLString after GetData is treated as a
                            // failed query. The delete is stopped instead of relying on ds.
                            if (!string.IsNullOrWhiteSpace(SQLString))
                            { return ret_value; }
                            // Only the first row is reported, even when several vouchers link to
                            // this one.
                            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                            {
                                DataRow dr = ds.Tables[0].Rows[0];
                                // vtype is converted to int and cast to AbMenuMaster to get the
                                // menu's full name. Example shape: "Linkage Exist in <menu full
                                // name> with VNo: 25, Dated: " followed by day/month and a
                                // four-digit year.
                                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.ReferenceExist, "Linkage Exist in " + ABGeneral.ABConvertBusiness.ToMenuString((AbMenuMaster)ABGeneral.ABConvert.ToInt32(dr["vtype"])).full_name
                                    + " with VNo: " + ABGeneral.ABConvert.ToString(dr["vno"]) + ", Dated: " + ABGeneral.ABConvert.ToDateTime(dr["vdate"]).ToString("dd/MM/yyyy"));
                            }
                        }

                        // Only these five menu types check outstanding bills. Every other voucher
                        // type falls through this switch with no action and no query.
                        switch (master_type)
                        {
                            case AbMenuMaster.PurchaseOrder:
                            case AbMenuMaster.BillAdjustmentNew:
                            case AbMenuMaster.SalesOrder:
                            case AbMenuMaster.ChequeReceivedCancellation:
                            case AbMenuMaster.ChequeIssuedCancellation:
                                // The lookup is keyed by enterprise, company and voucher id, and
                                // it must return an os_count column, which is read from its first
                                // row.
                                ds = DataAccess.GetData(extended_data, ABGeneral.DatabaseType.Online, DataAccess.GetQuerySubType.IsBillExistInOutstanding, out SQLString,
                                    new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.Guid, id));
                                if (!string.IsNullOrWhiteSpace(SQLString))
                                { return ret_value; }
                                // The delete is refused only when the outstanding count is above
                                // zero. An empty result set passes.
                                if (!ABGeneral.ABConvert.IsEmptyDataSet(ds) && ABGeneral.ABConvert.ToInt32(ds.Tables[0].Rows[0]["os_count"]) > 0)
                                { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.ReferenceExist, "Bill Adjustment Exist"); }
                                break;
                        }

                        // The invoice POS check runs after the linkage and outstanding checks, so
                        // a linkage failure is reported before any counter status problem.
                        if (master_type == AbMenuMaster.Invoice)
                        {
                            // An invoice tied to a POS counter must pass that counter's day
                            // start/close check. If no invoice row is found, the check is skipped.
                            DataSet ds_inv = GetMisc(extended_data, "Select pos_counter_id from tr_invoice where enterprise_id = '" + extended_data.enterprise_id + "' and company_id = '" + extended_data.company_id + "' and id = '" + sql_id + "'", ABGeneral.DatabaseType.Online, out SQLString);
                            // IsNotValidDataSet is negated, so the day status check runs only when
                            // the invoice row was found. pos_counter_id is then read from that
                            // first row.
                            if (!ABGeneral.AbValidateData.IsNotValidDataSet(ds_inv))
                            {
                                // ret_value is overwritten here. On success it is overwritten
                                // again by SetData later, so this value matters only when it
                                // fails. FromInvoiceDelete tells the status check which caller
                                // mode applies.
                                ret_value = POSCheckDayStartCloseStatus(extended_data, ABGeneral.ABConvert.ToString(ds_inv.Tables[0].Rows[0]["pos_counter_id"]), DayStartCloseStatusCheckMode.FromInvoiceDelete);
                                if (ret_value.ReturnCode != APIReturnCode.Success)
                                { return ret_value; }
                            }
                        }

                        // Both new-cheque types run the same query, keyed on the voucher id
                        // through pdc_det.vid. Other voucher types skip this check.
                        if (master_type == AbMenuMaster.ChequeIssuedNew || master_type == AbMenuMaster.ChequeReceivedNew)
                        {
                            // The "is not null" filter keeps only PDC lines already settled in a
                            // cash/bank voucher. The left joins therefore act as inner joins here.
                            ds = GetMisc(extended_data,
                                "select cb.vno, cb.vdate " +
                                " from tr_pdc_detail pdc_det " +
                                " left outer join tr_cash_bank_detail cb_det on cb_det.pdc_detail_id = pdc_det.id " +
                                " left outer join tr_cash_bank cb on cb.id = cb_det.vid " +
                                " where pdc_det.enterprise_id = '" + extended_data.enterprise_id + "' and pdc_det.company_id = '" + extended_data.company_id + "' and pdc_det.vid = '" + sql_id + "' and cb_det.pdc_detail_id is not null ", ABGeneral.DatabaseType.Online, out SQLString);
                            // A single settled line stops the delete. The message quotes the
                            // cash/bank voucher number from the first row only.
                            if (!ABGeneral.AbValidateData.IsNotValidDataSet(ds))
                            {
                                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.DeleteFailed, "PDC already used in voucher " + ABGeneral.ABConvert.ToString(ds.Tables[0].Rows[0]["vno"]));
                            }
                        }

                        // GETTIN VNo
                        ds = DataAccess.GetData(extended_data, ABGeneral.DatabaseType.Online, DataAccess.GetQuerySubType.GetVNoForID, out SQLString,
                            new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.Guid, id));
                        // The VNo lookup is the last voucher step before queuing, so it is reached
                        // only once every earlier voucher check has passed.
                        if (!string.IsNullOrWhiteSpace(SQLString))
                        { return ret_value; }
                        // An empty result leaves vno empty. The delete still goes ahead, and the
                        // edit log then receives an empty label.
                        if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                        { vno = ABGeneral.ABConvert.ToString(ds.Tables[0].Rows[0]["vno"]); }
                    }
                    // These are only queued here. Nothing reaches the database until SetData near
                    // the end, so an early return in any later check leaves the data untouched.
                    db_operations.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.Delete_TransactionTable,
                        new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.Guid, id)));
                    // The extension rows are removed with the same enterprise, company and id
                    // parameters as the transaction rows, so both operations target the same
                    // voucher.
                    db_operations.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.Delete_DocumentExtin,
                        new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.Guid, id)));

                    // ReverseStockBalance receives the same db_operations list, so its stock
                    // reversals are committed together with the delete of the voucher rows. A cancelled
                    // voucher's balance was taken back by its cancel (its reversal rows carry cancel_flag 1).
                    if (ABGeneral.ABConvert.IsEmptyDataSet(GetMiscParam(extended_data, "select id from et_stock where company_id = @1 and vid = @2 and cancel_flag = 1 limit 1", ABGeneral.DatabaseType.Online, out SQLString,
                        new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.Guid, id))))
                        FABStockPosting.ReverseStockBalance(extended_data, id, true, db_operations);
                }
                else if (workflow_type == AbMenuWorkFlowType.Master && !delete_only)
                {
                    // A record set as a company default cannot be deleted, whatever its type. The
                    // menu type is passed so the query can tell which default applies.
                    ds = DataAccess.GetData(extended_data, ABGeneral.DatabaseType.Online, DataAccess.GetQuerySubType.IsMasterInDefault, out SQLString,
                        new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id)
                        , new QueryParamML(ParamTypeML.Int, ((int)master_type)), new QueryParamML(ParamTypeML.Guid, ABConvert.ToGuid(id)));
                    // Here, as in the other master checks that test SQLString, a failed lookup
                    // ends the method before the type-specific reference checks run.
                    if (!string.IsNullOrWhiteSpace(SQLString))
                    { return ret_value; }
                    // One row is enough to block the delete; none of its columns are read.
                    if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                    { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.ReferenceExist, "Default Master cannot be deleted"); }

                    // Master types not listed in this switch have no extra checks and go straight
                    // on to the name lookup below.
                    switch (master_type)
                    {
                        case AbMenuMaster.AuthUserWorkflow:
                            // The group id is matched against user_group_id alone. Any matrix row
                            // found blocks the delete.
                            ds = GetMisc(extended_data, "Select id from auth_mst_level_matrix where user_group_id = '" + sql_id + "' ", ABGeneral.DatabaseType.Online, out SQLString);
                            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                            {
                                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Auth.User Group Exist in Matrix, cannot delete");
                            }
                            break;

                        case AbMenuMaster.AuthUserMatrix:
                            // Same pattern as above: a matrix still named by a workflow detail row
                            // through level_matrix_id cannot be deleted.
                            ds = GetMisc(extended_data, "Select id from auth_mst_workflow_detail where level_matrix_id = '" + sql_id + "' ", ABGeneral.DatabaseType.Online, out SQLString);
                            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                            {
                                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Auth.User Group Matrix Exist in Workflow, cannot delete");
                            }
                            break;

                        case AbMenuMaster.UserRoles:
                            // The role row is scoped by enterprise and id, not by company. The
                            // is_super_admin column is read from its first row.
                            ds = GetMisc(extended_data, "select is_super_admin from mst_user_role where enterprise_id = '" + extended_data.enterprise_id + "' and id = '" + sql_id + "'", ABGeneral.DatabaseType.Online, out SQLString);
                            // Only is_super_admin equal to 1 blocks the delete. A missing role row
                            // passes.
                            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds) && ABGeneral.ABConvert.ToInt32(ds.Tables[0].Rows[0]["is_super_admin"]) == 1)
                            {
                                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Super Admin cannot be Delete");
                            }
                            break;

                        case AbMenuMaster.ProspectCustomers:
                            // Prospect customers and customer contacts use the same lead lookup on
                            // contact_id. Only CustomerContacts goes on to check tasks,
                            // appointments and tickets.
                            ds = GetMisc(extended_data, "Select id from abcrm_tr_lead where contact_id = '" + sql_id + "' and contact_id is not null", ABGeneral.DatabaseType.Online, out SQLString);
                            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Prospect customer Exist in Lead, cannot delete"); }
                            break;

                        case AbMenuMaster.ItemGroup:
                        case AbMenuMaster.ESSoftExportCategory:
                            // The item group lookup is scoped by the resolved parent company,
                            // which is substituted into the query text.
                            string parent_company_id = GetRecursiveParentCompany(extended_data, cgs.parent_company_id);
                            // The result must carry predefined and child_count columns, read from
                            // its first row below. Its four parameters are enterprise, company, id
                            // and the parent company id.
                            ds = DataAccess.GetData(extended_data, ABGeneral.DatabaseType.Online, DataAccess.GetQuerySubType.Display_ItemGroup, out SQLString,
                                new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id),
                                new QueryParamML(ParamTypeML.Guid, id), new QueryParamML(ParamTypeML.ReplaceInQuery, parent_company_id));
                            // Unlike the failures that return ret_value, this one returns the
                            // query text itself as the DeleteFailed message.
                            if (!string.IsNullOrWhiteSpace(SQLString))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.DeleteFailed, SQLString); }

                            // An empty result is treated as an invalid id, so the delete fails
                            // instead of passing through.
                            if (ABGeneral.ABConvert.IsEmptyDataSet(ds))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.DeleteFailed, "Invalid id passed"); }

                            // dr is declared in this case but shares the scope of the whole switch
                            // block. The LedgerGroup case assigns it without declaring it again,
                            // so moving or renaming this declaration breaks that case.
                            DataRow dr = ds.Tables[0].Rows[0];
                            // predefined is tested before child_count, so a predefined group that
                            // also has children reports the predefined message.
                            if (ABGeneral.ABConvert.ToInt32(dr["predefined"]) == 1)
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.DeleteFailed, "predefined Item group cannot delete"); }

                            // Example: a child_count of 2 means two sub-groups still sit under
                            // this one, so the delete stops. A child_count of 0 lets it through.
                            if (ABGeneral.ABConvert.ToInt32(dr["child_count"]) > 0)
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.DeleteFailed, "parent group cannot delete"); }

                            break;

                        // Three lookups run in order: invoice headers, invoice lines, then orders.
                        // The first hit returns, and both invoice lookups share one message.
                        case AbMenuMaster.Salesman:
                            ds = GetMisc(extended_data, "Select id from tr_invoice where salesman_id = '" + sql_id + "' and salesman_id is not null", ABGeneral.DatabaseType.Online, out SQLString);
                            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Salesman Exist in Invoice, cannot delete"); }

                            ds = GetMisc(extended_data, "Select id from tr_invoice_detail where salesman_id = '" + sql_id + "' and salesman_id is not null", ABGeneral.DatabaseType.Online, out SQLString);
                            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Salesman Exist in Invoice, cannot delete"); }

                            ds = GetMisc(extended_data, "Select id from tr_order where salesman_id = '" + sql_id + "' and salesman_id is not null", ABGeneral.DatabaseType.Online, out SQLString);
                            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Salesman Exist in Order, cannot delete"); }
                            break;

                        // Four lookups run in order: leads, tasks, appointments, then customer
                        // care tickets. Each one stops on the first row found.
                        case AbMenuMaster.CustomerContacts:
                            ds = GetMisc(extended_data, "Select id from abcrm_tr_lead where contact_id = '" + sql_id + "' and contact_id is not null", ABGeneral.DatabaseType.Online, out SQLString);
                            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Contact Exist in Lead, cannot delete"); }

                            ds = GetMisc(extended_data, "Select id from abcrm_tr_task where related_to_id = '" + sql_id + "' and related_to_id is not null", ABGeneral.DatabaseType.Online, out SQLString);
                            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Contact Exist in Task, cannot delete"); }

                            ds = GetMisc(extended_data, "Select id from abcrm_tr_appointment where related_to_id = '" + sql_id + "' and related_to_id is not null", ABGeneral.DatabaseType.Online, out SQLString);
                            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Contact Exist in Appointment, cannot delete"); }

                            ds = GetMisc(extended_data, "Select id from abcrm_tr_customer_care_ticket where customer_id = '" + sql_id + "' and customer_id is not null", ABGeneral.DatabaseType.Online, out SQLString);
                            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Contact Exist in Customer care ticket, cannot delete"); }
                            break;

                        case AbMenuMaster.BillOfMaterial:
                            // Any production row naming this bill of material through bom_id
                            // blocks the delete.
                            ds = GetMisc(extended_data, "Select id from tr_bom_production where bom_id = '" + sql_id + "' and bom_id is not null", ABGeneral.DatabaseType.Online, out SQLString);
                            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Bill of Material Exist in Production, cannot delete"); }
                            break;

                        case AbMenuMaster.State:
                            // States whose country code is IN are protected from deletion. States
                            // of other countries may be deleted.
                            ds = GetMisc(extended_data, "Select id from mst_state where id = '" + sql_id + "' and country_code = 'IN'", ABGeneral.DatabaseType.Online, out SQLString);
                            // Only a state with country_code IN returns a row. Any other state, or
                            // an id matching no state, passes this check.
                            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "State under India cannot be delete"); }
                            break;

                        case AbMenuMaster.Tender:
                            // Any et_tender row carrying this tender as tender_id counts as use in
                            // a transaction.
                            ds = GetMisc(extended_data, "Select id from et_tender where tender_id = '" + sql_id + "' ", ABGeneral.DatabaseType.Online, out SQLString);
                            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Tender used in transaction, cannot delete"); }
                            break;

                        case AbMenuMaster.Counter:
                            // Counters are looked up in invoices through pos_counter_id and in
                            // orders through counter_id. Both lookups give the same message.
                            ds = GetMisc(extended_data, "Select id from tr_invoice where pos_counter_id = '" + sql_id + "' and pos_counter_id is not null ", ABGeneral.DatabaseType.Online, out SQLString);
                            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Counter used in transaction, cannot delete"); }

                            ds = GetMisc(extended_data, "Select id from tr_order where counter_id = '" + sql_id + "' and counter_id is not null ", ABGeneral.DatabaseType.Online, out SQLString);
                            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Counter used in transaction, cannot delete"); }
                            break;

                        // The three specification tag cases share one pattern: a DataAccess lookup
                        // keyed by enterprise, company and id, where only a non-empty dataset
                        // stops the delete.
                        case AbMenuMaster.ItemSpecTemplateTag:
                            ds = DataAccess.GetData(extended_data, ABGeneral.DatabaseType.Online, DataAccess.GetQuerySubType.IsItemSpecificationTemplateTagInItem, out SQLString,
                                new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id),
                                new QueryParamML(ParamTypeML.Guid, id));
                            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Specification Template Tag in Item, cannot be deleted"); }
                            break;

                        case AbMenuMaster.ItemSpecificationTag:
                            ds = DataAccess.GetData(extended_data, ABGeneral.DatabaseType.Online, DataAccess.GetQuerySubType.IsItemSpecificationTagInTemplate, out SQLString,
                                new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id),
                                new QueryParamML(ParamTypeML.Guid, id));
                            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Specification Tag in Template, cannot be deleted"); }
                            break;

                        case AbMenuMaster.SpecificationValueTag:
                            ds = DataAccess.GetData(extended_data, ABGeneral.DatabaseType.Online, DataAccess.GetQuerySubType.IsSpecificationValueTagInMapping, out SQLString,
                                new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id),
                                new QueryParamML(ParamTypeML.Guid, id));
                            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Specification Value Tag in Mapping, cannot be deleted"); }
                            break;

                        case AbMenuMaster.Ledger:
                            // IsDefaultLedger is expected to return predefined, is_parent and
                            // default_ledger_type. An empty result skips all three flag tests and
                            // moves on to the transaction lookup.
                            ds = DataAccess.GetData(extended_data, ABGeneral.DatabaseType.Online, DataAccess.GetQuerySubType.IsDefaultLedger, out SQLString,
                                new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.Guid, id));
                            if (!string.IsNullOrWhiteSpace(SQLString))
                            { return ret_value; }
                            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                            {
                                // The flags are tested in order: predefined, then is_parent, then
                                // default_ledger_type. A predefined ledger that is also a parent
                                // reports only the predefined message.
                                if (ABGeneral.ABConvert.ToInt32(ds.Tables[0].Rows[0]["predefined"]) == 1)
                                { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Predefined ledger cannot be deleted"); }
                                // After this test, a non-zero default_ledger_type is shown through
                                // the ABDefaultLedger member name. Example: if no member has the
                                // value 7, enum ToString falls back to the number, giving "Default
                                // Ledger(7) cannot be deleted".
                                if (ABGeneral.ABConvert.ToInt32(ds.Tables[0].Rows[0]["is_parent"]) == 1)
                                { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Parent ledger cannot be deleted"); }
                                // Any non-zero default_ledger_type marks a default ledger. The
                                // value is cast to ABDefaultLedger only to name it in the message.
                                if (ABGeneral.ABConvert.ToInt32(ds.Tables[0].Rows[0]["default_ledger_type"]) != 0)
                                { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Default Ledger(" + (ABDefaultLedger)ABGeneral.ABConvert.ToInt32(ds.Tables[0].Rows[0]["default_ledger_type"]) + ") cannot be deleted"); }
                            }
                            // This lookup runs whether or not the flag query above found a row.
                            // Only rows found here stop the delete.
                            ds = DataAccess.GetData(extended_data, ABGeneral.DatabaseType.Online, DataAccess.GetQuerySubType.IsLedgerExistInTransaction, out SQLString,
                                new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.Guid, id));
                            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Transaction exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.Customer:
                        case AbMenuMaster.Supplier:
                            // IsParentParty must return child_count. Customers and suppliers share
                            // both the parent test and the transaction test.
                            ds = DataAccess.GetData(extended_data, ABGeneral.DatabaseType.Online, DataAccess.GetQuerySubType.IsParentParty, out SQLString,
                                new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.Guid, id));
                            if (!string.IsNullOrWhiteSpace(SQLString))
                            { return ret_value; }
                            // The party is a parent when child_count is above zero. In that case
                            // it cannot be deleted.
                            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds) && ABGeneral.ABConvert.ToInt32(ds.Tables[0].Rows[0]["child_count"]) > 0)
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Parent party cannot be deleted"); }

                            // This test is reached only when the party has no children. Any
                            // transaction row then blocks the delete.
                            ds = DataAccess.GetData(extended_data, ABGeneral.DatabaseType.Online, DataAccess.GetQuerySubType.IsPartyExistInTransaction, out SQLString,
                                new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.Guid, id));
                            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Transaction exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.Location:
                            // A default location is refused before the transaction lookup runs, so
                            // its message is the one reported when both apply.
                            ds = DataAccess.GetData(extended_data, ABGeneral.DatabaseType.Online, DataAccess.GetQuerySubType.IsLocationSetAsDefault, out SQLString,
                                new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.Guid, id));
                            if (!string.IsNullOrWhiteSpace(SQLString))
                            { return ret_value; }
                            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Location set as default cannot delete"); }

                            ds = DataAccess.GetData(extended_data, ABGeneral.DatabaseType.Online, DataAccess.GetQuerySubType.IsLocationExistInTransaction, out SQLString,
                                new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.Guid, id));
                            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Transaction exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.Warehouse:
                            // Warehouses have only the transaction test. Any row found blocks the
                            // delete.
                            ds = DataAccess.GetData(extended_data, ABGeneral.DatabaseType.Online, DataAccess.GetQuerySubType.IsWarehouseExistInTransaction, out SQLString,
                                new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.Guid, id));
                            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Transaction exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.POSCustomer:
                            // POS customers have only the transaction test, keyed by enterprise,
                            // company and id.
                            ds = DataAccess.GetData(extended_data, ABGeneral.DatabaseType.Online, DataAccess.GetQuerySubType.IsPOSCustomerExistInTransaction, out SQLString,
                                new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.Guid, id));
                            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Transaction exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.TaxCode:
                            // Tax codes follow the Location pattern: the default test comes first,
                            // then the transaction test, and each stops on any row found.
                            ds = DataAccess.GetData(extended_data, ABGeneral.DatabaseType.Online, DataAccess.GetQuerySubType.IsTaxcode_Default, out SQLString,
                                new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.Guid, id));
                            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Default Taxcode cannot be deleted"); }

                            ds = DataAccess.GetData(extended_data, ABGeneral.DatabaseType.Online, DataAccess.GetQuerySubType.IsTaxcodeExistInTransaction, out SQLString,
                                new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.Guid, id));
                            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Transaction exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.Item:
                            // On a hit, the message names the first transaction found. Example: a
                            // vtype holding the Invoice menu value and a vno of 42 give "Item
                            // Exist in Transaction - <Invoice full name>(42), cannot be deleted".
                            ds = DataAccess.GetData(extended_data, ABGeneral.DatabaseType.Online, DataAccess.GetQuerySubType.IsItemExistInTransaction, out SQLString,
                                new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.Guid, id));
                            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                            {
                                DataRow dr_item_exist = ds.Tables[0].Rows[0];
                                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Item Exist in Transaction - "
                                    + ABGeneral.ABConvertBusiness.ToMenuString((ABGeneral.AbMenuMaster)ABGeneral.ABConvert.ToInt32(dr_item_exist["vtype"])).full_name
                                    + "(" + dr_item_exist["vno"] + "), cannot be deleted");
                            }
                            break;

                        case AbMenuMaster.SubItem:
                            // Sub-items have only the transaction test. Any row found blocks the
                            // delete.
                            ds = DataAccess.GetData(extended_data, ABGeneral.DatabaseType.Online, DataAccess.GetQuerySubType.IsSubItemExistInTransaction, out SQLString,
                                new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.Guid, id));
                            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Transaction exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.LedgerGroup:
                            // Ledger groups reuse the display query. It must return predefined and
                            // child_count, the same columns the ItemGroup case reads.
                            ds = DataAccess.GetData(extended_data, ABGeneral.DatabaseType.Online, DataAccess.GetQuerySubType.DisplayMstLedgerGroup, out SQLString,
                                new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.Guid, id));
                            if (!string.IsNullOrWhiteSpace(SQLString))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.DeleteFailed, SQLString); }

                            // An empty result means the id matched no ledger group. That fails the
                            // delete rather than letting it pass.
                            if (ABGeneral.ABConvert.IsEmptyDataSet(ds))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.DeleteFailed, "Invalid id passed"); }

                            // This assigns the dr declared in the ItemGroup case. Switch sections
                            // share one scope, so a new declaration here would not compile.
                            dr = ds.Tables[0].Rows[0];
                            // As with item groups, predefined is tested before child_count, so the
                            // predefined message wins when both apply.
                            if (ABGeneral.ABConvert.ToInt32(dr["predefined"]) == 1)
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.DeleteFailed, "predefined ledger group cannot delete"); }

                            if (ABGeneral.ABConvert.ToInt32(dr["child_count"]) > 0)
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.DeleteFailed, "parent ledger group cannot delete"); }
                            break;

                        case AbMenuMaster.Employee:
                            // Employees are judged by a count column rather than by row presence.
                            // A failed query returns its text as the message.
                            ds = DataAccess.GetData(extended_data, ABGeneral.DatabaseType.Online, DataAccess.GetQuerySubType.IsEmployeeExistInTransaction, out SQLString,
                                new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.Guid, id));
                            if (!string.IsNullOrWhiteSpace(SQLString))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.DeleteFailed, SQLString); }
                            // Only a positive tr_count blocks the delete. An empty result passes.
                            if (!ABGeneral.ABConvert.IsEmptyDataSet(ds) && ABGeneral.ABConvert.ToInt32(ds.Tables[0].Rows[0]["tr_count"]) > 0)
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Transaction exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.GSTClassification:
                            // From here, most cases call IsReferenceExist with a table, a column
                            // and the raw id. The first call that returns true ends the delete,
                            // mostly with the shared "Reference exist" message.
                            if (IsReferenceExist(extended_data, "mst_item", "gst_classification_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.ItemCategory:
                            if (IsReferenceExist(extended_data, "mst_item", "item_category_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.ItemAttribute:
                            // An item attribute can sit in any of five slots, so all five et_stock
                            // columns are tried in turn, attribute1_id first.
                            if (IsReferenceExist(extended_data, "et_stock", "attribute1_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            if (IsReferenceExist(extended_data, "et_stock", "attribute2_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            if (IsReferenceExist(extended_data, "et_stock", "attribute3_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            if (IsReferenceExist(extended_data, "et_stock", "attribute4_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            if (IsReferenceExist(extended_data, "et_stock", "attribute5_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.CustomerCategory:
                        case AbMenuMaster.SupplierCategory:
                            // Customer and supplier categories share party_category_id on
                            // mst_party, so one check covers both types.
                            if (IsReferenceExist(extended_data, "mst_party", "party_category_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.PriceCategoryCustomer:
                        case AbMenuMaster.PriceCategorySupplier:
                            // Price categories for both customers and suppliers are looked up on
                            // mst_party.price_category_id.
                            if (IsReferenceExist(extended_data, "mst_party", "price_category_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.LedgerAttribute:
                            // Ledger attributes are searched in the five attribute columns of
                            // et_transaction_master, from slot 1 to slot 5.
                            if (IsReferenceExist(extended_data, "et_transaction_master", "attribute1_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            if (IsReferenceExist(extended_data, "et_transaction_master", "attribute2_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            if (IsReferenceExist(extended_data, "et_transaction_master", "attribute3_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            if (IsReferenceExist(extended_data, "et_transaction_master", "attribute4_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            if (IsReferenceExist(extended_data, "et_transaction_master", "attribute5_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.SaleCategory:
                        case AbMenuMaster.PurchaseCategory:
                            // Sale and purchase categories are both matched against
                            // tr_invoice.category_id.
                            if (IsReferenceExist(extended_data, "tr_invoice", "category_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.Unit:
                            // A unit is in use if any item names it as stock unit or as pack unit.
                            // The stock unit is tested first.
                            if (IsReferenceExist(extended_data, "mst_item", "stock_unit", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            if (IsReferenceExist(extended_data, "mst_item", "pack_unit", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.Territory:
                            // A territory is in use if any party row names it through
                            // territory_id.
                            if (IsReferenceExist(extended_data, "mst_party", "territory_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.PaymentTerm:
                            // Payment terms are checked on invoices only, through payment_term_id.
                            if (IsReferenceExist(extended_data, "tr_invoice", "payment_term_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.PaymentStage:
                            // Payment stages are checked on orders only, through payment_stage_id.
                            if (IsReferenceExist(extended_data, "tr_order", "payment_stage_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.ProgressiveMileStone:
                            // Progressive milestones are checked on orders through
                            // progress_mile_stone_id.
                            if (IsReferenceExist(extended_data, "tr_order", "progress_mile_stone_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.DeliveryProvider:
                            if (IsReferenceExist(extended_data, "tr_invoice", "shipping_company_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.CityDistrict:
                            // Cities are tested as billing city first and then as shipping city,
                            // both on mst_party.
                            if (IsReferenceExist(extended_data, "mst_party", "billing_city_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            if (IsReferenceExist(extended_data, "mst_party", "shipping_city_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.Agent:
                            if (IsReferenceExist(extended_data, "tr_invoice", "agent_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.Currency:
                            // The id is compared with currency_code rather than with an id column.
                            if (IsReferenceExist(extended_data, "et_transaction_master", "currency_code", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.TDSSection:
                            // TDS sections are matched against section_id in et_tds.
                            if (IsReferenceExist(extended_data, "et_tds", "section_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.BankCategory:
                            // Bank categories are matched against bank_ref_id on cash/bank detail
                            // lines.
                            if (IsReferenceExist(extended_data, "tr_cash_bank_detail", "bank_ref_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.ChequeIssuedCategory:
                            if (IsReferenceExist(extended_data, "tr_cash_bank", "category_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.EmployeeLeaveApplicable:
                            if (IsReferenceExist(extended_data, "mst_employee_leave_applicable", "leave_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.Delivery:
                            // Delivery categories are checked in invoices first and then in
                            // tr_delivery. Either hit blocks the delete.
                            if (IsReferenceExist(extended_data, "tr_invoice", "category_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            if (IsReferenceExist(extended_data, "tr_delivery", "category_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.SkillSet:
                            if (IsReferenceExist(extended_data, "mst_employee", "skill_set_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.Designation:
                            if (IsReferenceExist(extended_data, "mst_employee_posting", "designation_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.Department:
                            if (IsReferenceExist(extended_data, "mst_employee_posting", "department_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.EmployeeCategory:
                            if (IsReferenceExist(extended_data, "mst_employee_posting", "category_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.FixedAsset:
                            // Four tables are tried in turn. Asset-to-inventory and asset transfer
                            // rows are matched by asset_item_id, then asset detail and hand
                            // position rows by item_id.
                            if (IsReferenceExist(extended_data, "tr_asset_to_inventory", "asset_item_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            if (IsReferenceExist(extended_data, "tr_asset_transfer", "asset_item_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            if (IsReferenceExist(extended_data, "et_asset_detail", "item_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            if (IsReferenceExist(extended_data, "et_asset_hand_position", "item_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.ProductionFloor:
                            if (IsReferenceExist(extended_data, "tr_bom_production", "production_floor_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.JobBatch:
                        case AbMenuMaster.JobOrder:
                            // Job batches and job orders are both matched against sub_party_id in
                            // et_transaction_master.
                            if (IsReferenceExist(extended_data, "et_transaction_master", "sub_party_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.BudgetCategory:
                            // Budget categories are matched against sl_id in
                            // et_transaction_master.
                            if (IsReferenceExist(extended_data, "et_transaction_master", "sl_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.ShiftPolicy:
                            // This case and the two after it check mst_employee_posting, each
                            // through its own column: shift_id, late_in_rule_id and
                            // early_out_rule_id.
                            if (IsReferenceExist(extended_data, "mst_employee_posting", "shift_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.LateInRule:
                            if (IsReferenceExist(extended_data, "mst_employee_posting", "late_in_rule_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.EarlyOutRule:
                            if (IsReferenceExist(extended_data, "mst_employee_posting", "early_out_rule_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.SalarySlip:
                        case AbMenuMaster.ExpenseClaim:
                            // SalarySlip and ExpenseClaim test the same five tr_timesheet_detail
                            // attribute columns as the TimesheetAttribute case further down.
                            if (IsReferenceExist(extended_data, "tr_timesheet_detail", "attribute1_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            if (IsReferenceExist(extended_data, "tr_timesheet_detail", "attribute2_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            if (IsReferenceExist(extended_data, "tr_timesheet_detail", "attribute3_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            if (IsReferenceExist(extended_data, "tr_timesheet_detail", "attribute4_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            if (IsReferenceExist(extended_data, "tr_timesheet_detail", "attribute5_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.ProjectRevenueCategory:
                            // Only this case names the referencing table in its message.
                            if (IsReferenceExist(extended_data, "mst_item", "project_revenue_category_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist in Item cannot be deleted"); }
                            break;

                        case AbMenuMaster.ItemBrand:
                        case AbMenuMaster.Brand:
                            // ItemBrand and Brand share the mst_item.brand_id check.
                            if (IsReferenceExist(extended_data, "mst_item", "brand_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.FixedAssetAttribute:
                            // Fixed asset attributes are checked only in the from_attribute
                            // columns of tr_asset_transfer, slots 1 to 5.
                            if (IsReferenceExist(extended_data, "tr_asset_transfer", "from_attribute1_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            if (IsReferenceExist(extended_data, "tr_asset_transfer", "from_attribute2_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            if (IsReferenceExist(extended_data, "tr_asset_transfer", "from_attribute3_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            if (IsReferenceExist(extended_data, "tr_asset_transfer", "from_attribute4_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            if (IsReferenceExist(extended_data, "tr_asset_transfer", "from_attribute5_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.ItemMasterAttribute:
                            // Item master attributes are looked up in the five attribute columns
                            // of mst_item itself.
                            if (IsReferenceExist(extended_data, "mst_item", "attribute1_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            if (IsReferenceExist(extended_data, "mst_item", "attribute2_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            if (IsReferenceExist(extended_data, "mst_item", "attribute3_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            if (IsReferenceExist(extended_data, "mst_item", "attribute4_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            if (IsReferenceExist(extended_data, "mst_item", "attribute5_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.SubItemMasterAttribute:
                            // Sub-item master attributes are looked up in the five attribute
                            // columns of mst_sub_item.
                            if (IsReferenceExist(extended_data, "mst_sub_item", "attribute1_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            if (IsReferenceExist(extended_data, "mst_sub_item", "attribute2_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            if (IsReferenceExist(extended_data, "mst_sub_item", "attribute3_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            if (IsReferenceExist(extended_data, "mst_sub_item", "attribute4_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            if (IsReferenceExist(extended_data, "mst_sub_item", "attribute5_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.PartyRateList:
                            // A party rate list is in use if any party names it through
                            // root_map_id.
                            if (IsReferenceExist(extended_data, "mst_party", "root_map_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.ActiveCustomer:
                        case AbMenuMaster.ActiveSupplier:
                            // Active customers and suppliers run the same price_category_id test
                            // as the price category cases above.
                            if (IsReferenceExist(extended_data, "mst_party", "price_category_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.LoyaltyCard:
                            // Loyalty cards are checked on POS customers through
                            // loyalty_card_type_id.
                            if (IsReferenceExist(extended_data, "mst_pos_customer", "loyalty_card_type_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.TimesheetAttribute:
                            if (IsReferenceExist(extended_data, "tr_timesheet_detail", "attribute1_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            if (IsReferenceExist(extended_data, "tr_timesheet_detail", "attribute2_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            if (IsReferenceExist(extended_data, "tr_timesheet_detail", "attribute3_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            if (IsReferenceExist(extended_data, "tr_timesheet_detail", "attribute4_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            if (IsReferenceExist(extended_data, "tr_timesheet_detail", "attribute5_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.ServiceItem:
                            // Service items are checked on job cards through service_item_id.
                            if (IsReferenceExist(extended_data, "tr_jobcard", "service_item_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.ExpenseHead:
                            // Expense heads are checked on expense claim detail lines.
                            if (IsReferenceExist(extended_data, "tr_expense_claim_detail", "expense_head_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.LeadSource:
                            if (IsReferenceExist(extended_data, "abcrm_tr_lead", "source_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.CommunicationCloseReason:
                            if (IsReferenceExist(extended_data, "abcrm_tr_communication", "closure_reason_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.LeadStage:
                            if (IsReferenceExist(extended_data, "abcrm_tr_lead", "lead_stage_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.TaskStage:
                            // Task stages are matched on task_type_id of abcrm_tr_task.
                            if (IsReferenceExist(extended_data, "abcrm_tr_task", "task_type_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.TicketStage:
                            // Ticket stages are matched on ticket_id of the ticket action table.
                            if (IsReferenceExist(extended_data, "abcrm_tr_customer_care_ticket_action", "ticket_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.TicketSubCategory:
                            // Ticket sub-categories are matched on sub_category_id of the ticket
                            // table.
                            if (IsReferenceExist(extended_data, "abcrm_tr_customer_care_ticket", "sub_category_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.ItemSpecificationTemplate:
                            if (IsReferenceExist(extended_data, "mst_item", "specification_template_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.FreeTemplate:
                            if (IsReferenceExist(extended_data, "mst_item", "free_template_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.SuggestedItemTemplate:
                            if (IsReferenceExist(extended_data, "mst_item", "suggested_template_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;

                        case AbMenuMaster.ItemSetTemplate:
                            // Item set templates are checked against coupons, not against items.
                            if (IsReferenceExist(extended_data, "mst_coupon", "item_set_template_id", id))
                            { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.InvalidData, "Reference exist cannot be deleted"); }
                            break;
                    }

                    // Take VNo also
                    string table_name = FABUtilityService.GetTableName(master_type);
                    if (!string.IsNullOrWhiteSpace(table_name))
                    {
                        // SQLString is reset here so that, when no lookup runs below, the
                        // SQLString test that follows sees an empty string and lets the delete go
                        // on.
                        SQLString = string.Empty;
                        // tr_bom uses its own name query. The other tables share GetNameForID,
                        // with the table name and name column substituted into the query text.
                        if (table_name == "tr_bom")
                        {
                            // The bill of material name comes from its own query, which takes the
                            // usual enterprise, company and id parameters.
                            ds = DataAccess.GetData(extended_data, ABGeneral.DatabaseType.Online, DataAccess.GetQuerySubType.GetNameForID_MstBOM, out SQLString,
                                new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.Guid, id));
                        }
                        else
                        {
                            // The default label column is "name". The tables listed below store
                            // their label under another column.
                            string name_column = "name";
                            // Example: mst_pos_counter reads counter_no, mst_coupon reads code,
                            // the two rate tables read description, and any table not named here
                            // reads name.
                            if (table_name == "mst_rate" || table_name == "mst_currency_conv_rate")
                            {
                                name_column = "description";
                            }
                            else if (table_name == "mst_pos_counter")
                            {
                                name_column = "counter_no";
                            }
                            else if (table_name == "mst_coupon")
                            {
                                name_column = "code";
                            }

                            // The name lookup runs only for GUID ids and never for
                            // mst_partywise_charges. In those cases ds still holds whatever the
                            // last check query returned.
                            if (table_name.ToUpper() != "mst_partywise_charges".ToUpper() && ABGeneral.AbValidateData.IsValidGUID(id))
                            {
                                // The five parameters are enterprise, company, the table name
                                // written into the text, the id, and the label column written into
                                // the text.
                                ds = DataAccess.GetData(extended_data, ABGeneral.DatabaseType.Online, DataAccess.GetQuerySubType.GetNameForID, out SQLString,
                                    new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id),
                                    new QueryParamML(ParamTypeML.ReplaceInQuery, table_name), new QueryParamML(ParamTypeML.Guid, id), new QueryParamML(ParamTypeML.ReplaceInQuery, name_column));
                            }
                        }
                        // A failed name lookup stops the delete before anything is queued for this
                        // record.
                        if (!string.IsNullOrWhiteSpace(SQLString))
                        { return ret_value; }
                        // For masters, vno carries the record's display name, read from the "name"
                        // column. It is used only as the label in the edit log.
                        if (!ABGeneral.ABConvert.IsEmptyDataSet(ds))
                        { vno = ABGeneral.ABConvert.ToString(ds.Tables[0].Rows[0]["name"]); }
                    }
                }

                // Opening bill outstanding rows are deleted by party and location, not by the id
                // passed in. The id is used only to look those two values up first.
                if (quert_type == DataAccess.SetQuerySubType.DeleteEtOpeningBillsOutstanding)
                {
                    // The info query is keyed by the record id and must return party_id and
                    // location_id.
                    ds = DataAccess.GetData(extended_data, ABGeneral.DatabaseType.Online, DataAccess.GetQuerySubType.GetOpeningBillOutstandingInfo, out SQLString,
                        new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.Guid, id));
                    if (!string.IsNullOrWhiteSpace(SQLString))
                    { return ret_value; }

                    // An empty result means the id matched no opening bill record, so nothing is
                    // queued.
                    if (ABGeneral.ABConvert.IsEmptyDataSet(ds))
                    { return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.DeleteFailed, "Invalid id Passed"); }

                    // party_id and location_id are both read from the first row only.
                    string PartyID = ABGeneral.ABConvert.ToString(ds.Tables[0].Rows[0]["party_id"]);
                    string LocationID = ABGeneral.ABConvert.ToString(ds.Tables[0].Rows[0]["location_id"]);
                    // With single-location setup, the location is blanked, so the delete covers
                    // the party's opening bills across every location.
                    if (!cgs.is_multi_location)
                    { LocationID = ""; }

                    // This branch takes the place of the default delete, so no import log removal
                    // is queued for opening bills.
                    db_operations.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, quert_type,
                        new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id),
                        new QueryParamML(ParamTypeML.Guid, PartyID), new QueryParamML(ParamTypeML.String, LocationID)));
                }
                else if (master_type == AbMenuMaster.BillAdjustmentOpeningNew || master_type == AbMenuMaster.Currency)
                {
                    // The id goes in as a String here rather than a Guid. For Currency, the
                    // reference check above matches it against currency_code, so it need not be a
                    // GUID.
                    db_operations.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, quert_type,
                        new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.String, id)));
                }
                else
                {
                    // The default delete takes four parameters, with the menu type last. It
                    // applies to every type not handled by the two branches above, vouchers
                    // included.
                    db_operations.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, quert_type,
                        new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id),
                        new QueryParamML(ParamTypeML.Guid, id), new QueryParamML(ParamTypeML.Int, (int)master_type)));

                    // The record's Tally import log entry is removed in the same batch, keyed by
                    // id and menu type.
                    db_operations.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.DeleteLogTallyImport,
                        new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id),
                        new QueryParamML(ParamTypeML.Guid, id), new QueryParamML(ParamTypeML.Int, (int)master_type)));
                }

                // Employee and Users each queue one more operation on the Static database. Every
                // other type queues none here.
                if (master_type == AbMenuMaster.Employee)
                {
                    // This operation targets AdminDB, yet it is committed in the same SetData
                    // batch as the DataDB deletes.
                    db_operations.Add(new SetDataInfo(ABGeneral.DatabaseType.Static, DataAccess.SetQuerySubType.DeleteESSUser,
                        new QueryParamML(ParamTypeML.Guid, id)));
                }
                else if (master_type == AbMenuMaster.Users)
                {
                    // Removing a user is scoped by enterprise, company and user id, while the
                    // employee operation above takes the id alone.
                    db_operations.Add(new SetDataInfo(ABGeneral.DatabaseType.Static, DataAccess.SetQuerySubType.DeleteUserFromEnterprise,
                        new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.Guid, id)));
                }

                // The flags collapse many custom fields of one type into a single flag. Each kind
                // of attribute delete is therefore queued at most once, however many applicable
                // fields share that type.
                List<ABGeneral.ABCustomFields> listApplicableAttibute = GetApplicableAttribute(extended_data, master_type);
                // A null or empty list queues no attribute deletes at all.
                if (listApplicableAttibute != null && listApplicableAttibute.Count > 0)
                {
                    // Each flag stands for one kind of attribute delete. All start false, and only
                    // the loop can set them true.
                    bool is_item_attribute = false;
                    bool is_item_inv_attribute = false;
                    bool is_asset_inv_attribute = false;
                    bool is_item_master_attribute = false;
                    bool is_job_card_attribute = false;
                    bool is_sub_item_attribute = false;
                    // Custom field types not tested below leave every flag unchanged.
                    foreach (ABGeneral.ABCustomFields item in listApplicableAttibute)
                    {
                        if (item.type == ABGeneral.ABCustomFieldsType.ApplicableOnItem)
                        {
                            is_item_attribute = true;
                        }
                        else if (item.type == ABGeneral.ABCustomFieldsType.ApplicableOnFixedAsset)
                        {
                            is_asset_inv_attribute = true;
                        }
                        else if (item.type == ABGeneral.ABCustomFieldsType.ApplicableOnItemMaster)
                        {
                            is_item_master_attribute = true;
                        }
                        else if (item.type == ABGeneral.ABCustomFieldsType.ApplicableOnJobCard)
                        {
                            is_job_card_attribute = true;
                        }
                        else if (item.type == ABGeneral.ABCustomFieldsType.ApplicableOnSubItem)
                        {
                            is_sub_item_attribute = true;
                        }
                        else if (item.type == ABGeneral.ABCustomFieldsType.ApplicableOnLedger)
                        {
                            // ApplicableOnLedger sets is_item_inv_attribute, which queues
                            // Delete_LedgerAttribute below.
                            is_item_inv_attribute = true;
                        }
                    }
                    if (is_item_attribute)
                    {
                        // Each queued attribute delete passes the deleted record's id and a fixed
                        // attribute menu type, not master_type. Example: deleting an item with two
                        // ApplicableOnItem fields queues one Delete_ItemAttribute with
                        // ItemAttribute.
                        db_operations.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.Delete_ItemAttribute,
                        new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.Guid, id), new QueryParamML(ParamTypeML.Int, (int)AbMenuMaster.ItemAttribute)));
                    }
                    if (is_asset_inv_attribute)
                    {
                        db_operations.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.Delete_FixedAssetAttribute,
                        new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.Guid, id), new QueryParamML(ParamTypeML.Int, (int)AbMenuMaster.FixedAssetAttribute)));
                    }
                    if (is_item_master_attribute)
                    {
                        db_operations.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.Delete_ItemMasterAttribute,
                        new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.Guid, id), new QueryParamML(ParamTypeML.Int, (int)AbMenuMaster.ItemMasterAttribute)));
                    }
                    if (is_job_card_attribute)
                    {
                        // Job card fields map to the timesheet attribute delete and the
                        // TimesheetAttribute menu type.
                        db_operations.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.Delete_TimesheetAttribute,
                        new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.Guid, id), new QueryParamML(ParamTypeML.Int, (int)AbMenuMaster.TimesheetAttribute)));
                    }
                    if (is_sub_item_attribute)
                    {
                        db_operations.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.Delete_SubItemMasterAttribute,
                        new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.Guid, id), new QueryParamML(ParamTypeML.Int, (int)AbMenuMaster.SubItemMasterAttribute)));
                    }
                    if (is_item_inv_attribute)
                    {
                        db_operations.Add(new SetDataInfo(ABGeneral.DatabaseType.Online, DataAccess.SetQuerySubType.Delete_LedgerAttribute,
                        new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.Guid, id), new QueryParamML(ParamTypeML.Int, (int)AbMenuMaster.LedgerAttribute)));
                    }
                }

                // With delete_only, the edit log is skipped, just as the VNo and name lookups that
                // would supply its label were skipped.
                if (!delete_only)
                {
                    // The edit log is appended to db_operations before SetData, so it is written
                    // only if the delete is committed. With delete_only, no log entry is made.
                    SaveEditLog(extended_data, master_type, id, vno, ABGeneral.ABTransactionActionType.Delete, remark, "", db_operations);
                }
                // This is the single commit point for every operation queued above, across both
                // DataDB and AdminDB.
                ret_value = DataAccess.SetData(extended_data, db_operations);
                // On failure, the SetData result is returned unchanged, and the ledger follow-up
                // below does not run.
                if (ret_value.ReturnCode != ABGeneral.APIReturnCode.Success)
                { return ret_value; }

                // This runs only after a successful commit. Removing a ledger can change which
                // ledgers are parents, so the tags are recomputed afterwards.
                if (master_type == AbMenuMaster.Ledger)
                { Update_IsParentTag_InLedger(extended_data); }

                // On success this is the SetData result, not the permission or POS result held
                // earlier.
                return ret_value;
            }
            catch (Exception Ex)
            {
                // The logger receives null as its first argument. The exception message is
                // returned to the caller inside DeleteFailed.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), Ex, Ex.Message);

                // The message is "API: Delete_Document", a space, the enum member name of
                // master_type, a newline, then the exception message. Example: a Ledger delete
                // produces "API: Delete_Document Ledger" on the first line.
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.DeleteFailed, "API: Delete_Document " + master_type.ToString() + System.Environment.NewLine + Ex.Message.ToString());
            }
        }
    }
}
