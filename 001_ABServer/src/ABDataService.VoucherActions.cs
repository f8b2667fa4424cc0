/*
 * Implements voucher-related service operations of the partial ABDataService class: approving
 * vouchers and masters, listing print formats, pulling invoices or orders from another company's
 * database, a staged offline data conversion, cancelling and restoring documents, and user-to-user
 * notifications. Most operations first obtain the caller's APIExtendedData, return early when it
 * is null, and then read through FABDataService.GetMisc or DataAccess.GetData. Write operations
 * queue their changes in a List<SetDataInfo> through helper calls and commit them with a single
 * DataAccess.SetData call, so nothing is written until every queuing step has run. Notifications
 * are sent only after that commit succeeds, and the try blocks log exceptions and return an
 * ErrorOccured result that names the operation.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Reflection;
using MySql.Data;
using MySql.Data.MySqlClient;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using Newtonsoft.Json;
using System.ServiceModel.Web;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Net.Mail;
using System.Xml.Serialization;
using RestSharp;
using SendGrid;

using ABGeneral;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        /// <summary>
        /// Applies a batch of approval entries, routing each to the voucher or master approval path
        /// by its type. All database changes from every entry are collected in set_info and
        /// committed together, and only voucher entries that the approval helper accepted trigger a
        /// notification afterwards.
        /// </summary>
        public ABServiceRetObject SaveVoucherApproval(List<AbIVoucherApprovalInfo> approval_info_list)
        {
            // An empty list is rejected here, so later code can assume there is at least one entry
            // to classify.
            if (approval_info_list == null || approval_info_list.Count <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : approval_info_list");
            }

            // Shared accumulator that both FABAuthorization helpers append to; it is written in
            // one SetData call after both loops, not once per entry.
            List<SetDataInfo> set_info = new List<SetDataInfo>();

            ABServiceRetObject serv_ret = new ABServiceRetObject(APIReturnCode.ErrorOccured, "Error");

            // Both dictionaries are keyed by vtype so the approval configuration is fetched once
            // per type rather than once per entry. Entries keep their input order within each
            // type's list.
            Dictionary<AbMenuMaster, List<AbIVoucherApprovalInfo>> trans_approval_info_dict = new Dictionary<AbMenuMaster, List<AbIVoucherApprovalInfo>>();
            Dictionary<AbMenuMaster, List<AbIVoucherApprovalInfo>> master_approval_info_dict = new Dictionary<AbMenuMaster, List<AbIVoucherApprovalInfo>>();

            foreach (AbIVoucherApprovalInfo iapproval_info in approval_info_list)
            {
                // For an enum, GetHashCode yields its underlying integer, which ToWorkFlowType
                // maps to a workflow kind. Every type not classed as Master goes down the voucher
                // path.
                if (iapproval_info.vtype.GetHashCode().ToWorkFlowType() != AbMenuWorkFlowType.Master)
                {
                    if (!trans_approval_info_dict.ContainsKey(iapproval_info.vtype))
                    {
                        trans_approval_info_dict.Add(iapproval_info.vtype, new List<AbIVoucherApprovalInfo>());
                    }
                    trans_approval_info_dict[iapproval_info.vtype].Add(iapproval_info);
                }
            }

            // This second pass uses the opposite test, so each entry lands in exactly one of the
            // two dictionaries.
            foreach (AbIVoucherApprovalInfo iapproval_info in approval_info_list)
            {
                if (iapproval_info.vtype.GetHashCode().ToWorkFlowType() == AbMenuWorkFlowType.Master)
                {
                    if (!master_approval_info_dict.ContainsKey(iapproval_info.vtype))
                    {
                        master_approval_info_dict.Add(iapproval_info.vtype, new List<AbIVoucherApprovalInfo>());
                    }
                    master_approval_info_dict[iapproval_info.vtype].Add(iapproval_info);
                }
            }

            try
            {
                // The serv_ret passed in is the object returned when this yields null, and it
                // starts as the generic error created above.
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(serv_ret, false, "");
                if (extended_data == null)
                {
                    return serv_ret;
                }

                // An expired subscription stops the request before any configuration is read or
                // change is queued.
                if (FABDataService.IsSubscriptionExpired(extended_data))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                // Collects only voucher entries whose approval was queued successfully; these are
                // the ones notified after the commit.
                List<AbIVoucherApprovalInfo> iapproval_info_list = new List<AbIVoucherApprovalInfo>();

                if (trans_approval_info_dict.Keys.Count > 0)
                {
                    foreach (AbMenuMaster vtype in trans_approval_info_dict.Keys)
                    {
                        // When a type has no approval configuration, all of its entries are
                        // skipped without error and are neither saved nor notified.
                        ABDocumentApprovalConfiguration approval_configuration = ServerStatic.GetVoucherConfiguration(extended_data, vtype);
                        if (approval_configuration != null)
                        {
                            foreach (AbIVoucherApprovalInfo iapproval_info in trans_approval_info_dict[vtype])
                            {
                                AbApprovalStatus new_approval_status = AbApprovalStatus.NotApproved;
                                // The helper appends its changes to set_info and returns true when
                                // the entry was handled. A false result leaves the entry out of
                                // the notification list, but any changes it already queued are
                                // still committed below.
                                if (FABAuthorization.SaveVoucherApproval(extended_data, iapproval_info, approval_configuration, ref new_approval_status, set_info))
                                {
                                    iapproval_info_list.Add(iapproval_info);
                                }
                            }
                        }
                    }
                }

                if (master_approval_info_dict.Keys.Count > 0)
                {
                    foreach (AbMenuMaster vtype in master_approval_info_dict.Keys)
                    {
                        // Master approvals use a separate configuration type. Their entries are
                        // queued but never added to iapproval_info_list, so approving a master
                        // sends no notification.
                        ABMasterApprovalConfiguration approval_configuration = ServerStatic.GetMasterConfiguration(extended_data, vtype);
                        if (approval_configuration != null)
                        {
                            foreach (AbIVoucherApprovalInfo iapproval_info in master_approval_info_dict[vtype])
                            {
                                FABAuthorization.SaveMasterApproval(extended_data, iapproval_info, approval_configuration, set_info);
                            }
                        }
                    }
                }

                // Single commit for both voucher and master changes. If it fails, nothing is
                // notified and the failing result is returned as is.
                serv_ret = DataAccess.SetData(extended_data, set_info);
                if (serv_ret == null || serv_ret.ReturnCode != APIReturnCode.Success)
                {
                    return serv_ret;
                }

                // Notifications run only after a successful commit, so a recipient never hears
                // about an approval that was not stored.
                foreach (AbIVoucherApprovalInfo iapproval_info in iapproval_info_list)
                {
                    // Email Code
                    if (ABEmailUtility.UseNewMailSystem)
                    {
                        //No Need of Any Thread for Document Email
                        ABNotificationUtility.SendVoucherNotification(extended_data, iapproval_info.vtype, iapproval_info.vid, ABDocumentEvent.Created, ABNotificationType.AsApplicable, "");
                    }
                    else
                    {
                        // Legacy mail path, chosen when the new notification system is switched
                        // off.
                        ABEmailUtility.SendVoucherEmailSMS(extended_data, iapproval_info.vtype, iapproval_info.vid, ABCalledFrom.VoucherApproved, 0);
                    }
                }

                // Returns the SetData result, so a successful call reports whatever message
                // SetData produced.
                return serv_ret;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.ErrorOccured, "API: SaveVoucherApproval" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Lists print formats for a voucher type: the company's own formats from the enterprise
        /// database, followed by the shared predefined formats. Each row is then annotated with its
        /// default copy count and whether it is the configured default format.
        /// </summary>
        public ABServiceRetObject GetPrintFormatList(int vtype, int sub_type)
        {
            ABServiceRetObject serv_ret = new ABServiceRetObject(APIReturnCode.ErrorOccured, "Error");

            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(serv_ret, false, "");
                if (extended_data == null)
                {
                    return serv_ret;
                }

                DataSet data = null;
                string json = string.Empty;

                // vtype 0 means every type except CashOrBank; any other value filters to that
                // single type.
                string condition = "";
                if (vtype != 0)
                {
                    condition += " and vtype = " + vtype;
                }
                else
                {
                    condition += " and vtype <> " + AbMenuMaster.CashOrBank.GetHashCode();
                }

                // The print type filter is added only for positive sub_type. The expression
                // matches the active database mode: val(x & '') for the MDB mode, ifnull for the
                // server database. The same condition string is appended to both query forms
                // below.
                if (sub_type > 0)
                {
                    //sub_type is the Print Type
                    if (offlineparameters.isMDBDataModeforService())
                    {
                        condition += " and val(print_type & '') = " + sub_type;
                    }
                    else
                    {
                        condition += " and ifnull(print_type, 0) = " + sub_type;
                    }
                }

                //Default Configuration
                DataSet default_configuration = FABDataService.GetMisc(extended_data, new Query("select *  from con_print_configuration  where company_id = '" + extended_data.company_id + "' "), DatabaseType.Online, out json);

                //Custom Format
                data = FABDataService.GetMisc(extended_data, new Query(
                                                                          "SELECT id, name as old_name, name, print_type, vtype, 0 as predefined, next_format_id, 0 as is_default, 0 as no_of_copies, name as description " +
                                                                          " FROM ab_print_format " +
                                                                          " Where enterprise_id = '" + extended_data.enterprise_id + "' " + condition +
                                                                          " order by name",
                                                                          " SELECT id, name as old_name, name, print_type, vtype, 0 as predefined, next_format_id, 0 as is_default, 0 as no_of_copies, name as description " +
                                                                          " FROM ab_print_format " +
                                                                          " Where enterprise_id = '" + extended_data.enterprise_id + "' " + condition +
                                                                          " order by name"),
                                                                          DatabaseType.Online, out json);
                // Only the custom-format query's error text is checked; a failure here ends the
                // request with that text as the message.
                if (!string.IsNullOrWhiteSpace(json))
                {
                    //Could not get Print formats
                    return new ABServiceRetObject(APIReturnCode.ErrorOccured, json);
                }
                // Predefined formats come from the static database, so no company context is
                // passed. Inactive formats are excluded, new_name replaces name when present, and
                // the display name gets a '***' prefix with predefined set to 1.
                DataSet predefined_format_dataset = FABDataService.GetMisc(null, new Query(
                                                                          "SELECT id, name as old_name, concat('***', ifnull(new_name, name)) as name, print_type, vtype, 1 as predefined, next_format_id, 0 as is_default, 0 as no_of_copies, description " +
                                                                          " FROM ab_print_format " +
                                                                          " Where ifnull(inactive, 0) = 0 " + condition +
                                                                          " order by name",
                                                                          " SELECT id, name as old_name, ('***' & iif(new_name is not null, new_name, name)) as name, print_type, vtype, 1 as predefined, next_format_id, 0 as is_default, 0 as no_of_copies, description " +
                                                                          " FROM ab_print_format " +
                                                                          " Where val(inactive & '') = 0 " + condition +
                                                                          " order by name"),
                                                                          DatabaseType.Static, out json);

                // When custom formats exist, predefined rows are appended after them. Otherwise
                // the predefined dataset is used on its own, so custom formats always come first.
                if (!ABConvert.IsEmptyDataSet(data))
                {
                    if (predefined_format_dataset != null && predefined_format_dataset.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataRow drr in predefined_format_dataset.Tables[0].Rows)
                        {
                            try
                            {
                                // Copying by ItemArray relies on both queries producing identical
                                // column order. A row that fails to copy is skipped and the
                                // remaining rows are still processed.
                                DataRow dr = data.Tables[0].NewRow();
                                dr.ItemArray = drr.ItemArray;
                                data.Tables[0].Rows.Add(dr);
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }
                }
                else
                {
                    if (predefined_format_dataset != null && predefined_format_dataset.Tables[0].Rows.Count > 0)
                    {
                        data = predefined_format_dataset;
                    }
                }

                // Having no format of either kind counts as Success with a message, not as an
                // error.
                if (ABConvert.IsEmptyDataSet(data))
                {
                    return new ABServiceRetObject(APIReturnCode.Success, "Data Not Exist");
                }

                // Annotation runs only when the configuration query returned usable data;
                // otherwise every row keeps no_of_copies 0 and is_default 0 from the query.
                if (!AbValidateData.IsNotValidDataSet(default_configuration))
                {
                    foreach (DataRow dr in data.Tables[0].Rows)
                    {
                        // Example: for a row with vtype 4 and id 'f1', a configuration row with
                        // object_id 4, default_no_of_copies 2 and default_format_id 'f1' gives
                        // no_of_copies 2 and is_default 1. A different default_format_id sets only
                        // no_of_copies. If several rows share an object_id, only the first one's
                        // copy count is used.
                        DataRow[] view_configuration_dr = default_configuration.Tables[0].Select("object_id = " + ABConvert.ToInt32(dr["vtype"]));
                        if (view_configuration_dr != null && view_configuration_dr.Length > 0)
                        {
                            dr["no_of_copies"] = ABConvert.ToInt32(view_configuration_dr[0]["default_no_of_copies"]);

                            view_configuration_dr = default_configuration.Tables[0].Select("object_id = " + ABConvert.ToInt32(dr["vtype"]) + " and default_format_id = '" + ABConvert.ToString(dr["id"]) + "'");
                            if (view_configuration_dr != null && view_configuration_dr.Length > 0)
                            {
                                dr["is_default"] = 1;
                            }
                        }
                    }
                }

                // Only the first table is serialised; it holds the merged and annotated rows.
                serv_ret.JsonDataTable = ABConvert.DataTableToJSon(data.Tables[0]);

                return AbGeneralFunction.ReturnOK(serv_ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                // Casting to AbMenuMaster puts the type name in the message; for a value with no
                // named member, the enum prints its number.
                return new ABServiceRetObject(APIReturnCode.ErrorOccured, "API: GetPrintFormatList" + ((AbMenuMaster)vtype).ToString() + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Same filtering and annotation as GetPrintFormatList, but returns only the predefined
        /// formats from the static database, without the company's custom formats.
        /// </summary>
        public ABServiceRetObject GetDefaultPrintFormatList(int vtype, int sub_type)
        {
            ABServiceRetObject serv_ret = new ABServiceRetObject(APIReturnCode.ErrorOccured, "Error");

            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(serv_ret, false, "");
                if (extended_data == null)
                {
                    return serv_ret;
                }

                DataSet data = null;
                string json = string.Empty;

                string condition = "";
                if (vtype != 0)
                {
                    condition += " and vtype = " + vtype;
                }
                else
                {
                    condition += " and vtype <> " + AbMenuMaster.CashOrBank.GetHashCode();
                }

                if (sub_type > 0)
                {
                    //sub_type is the Print Type
                    if (offlineparameters.isMDBDataModeforService())
                    {
                        condition += " and val(print_type & '') = " + sub_type;
                    }
                    else
                    {
                        condition += " and ifnull(print_type, 0) = " + sub_type;
                    }
                }

                //Default Configuration
                DataSet default_configuration = FABDataService.GetMisc(extended_data, new Query("select *  from con_print_configuration  where company_id = '" + extended_data.company_id + "' "), DatabaseType.Online, out json);

                // Same predefined query as in GetPrintFormatList, so rows carry the '***' name
                // prefix and predefined = 1.
                data = FABDataService.GetMisc(null, new Query(
                                                                                              "SELECT id, name as old_name, concat('***', ifnull(new_name, name)) as name, print_type, vtype, 1 as predefined, next_format_id, 0 as is_default, 0 as no_of_copies, description " +
                                                                                              " FROM ab_print_format " +
                                                                                              " Where ifnull(inactive, 0) = 0 " + condition +
                                                                                              " order by name",
                                                                                              " SELECT id, name as old_name, ('***' & iif(new_name is not null, new_name, name)) as name, print_type, vtype, 1 as predefined, next_format_id, 0 as is_default, 0 as no_of_copies, description " +
                                                                                              " FROM ab_print_format " +
                                                                                              " Where val(inactive & '') = 0 " + condition +
                                                                                              " order by name"),
                                                                          DatabaseType.Static, out json);

                // An empty result is reported as Success with a message.
                if (ABConvert.IsEmptyDataSet(data))
                {
                    return new ABServiceRetObject(APIReturnCode.Success, "Data Not Exist");
                }

                // Identical annotation to GetPrintFormatList: copies from the first configuration
                // row matching the vtype, and is_default when default_format_id equals the format
                // id.
                if (!AbValidateData.IsNotValidDataSet(default_configuration))
                {
                    foreach (DataRow dr in data.Tables[0].Rows)
                    {
                        DataRow[] view_configuration_dr = default_configuration.Tables[0].Select("object_id = " + ABConvert.ToInt32(dr["vtype"]));
                        if (view_configuration_dr != null && view_configuration_dr.Length > 0)
                        {
                            dr["no_of_copies"] = ABConvert.ToInt32(view_configuration_dr[0]["default_no_of_copies"]);

                            view_configuration_dr = default_configuration.Tables[0].Select("object_id = " + ABConvert.ToInt32(dr["vtype"]) + " and default_format_id = '" + ABConvert.ToString(dr["id"]) + "'");
                            if (view_configuration_dr != null && view_configuration_dr.Length > 0)
                            {
                                dr["is_default"] = 1;
                            }
                        }
                    }
                }

                serv_ret.JsonDataTable = ABConvert.DataTableToJSon(data.Tables[0]);

                return AbGeneralFunction.ReturnOK(serv_ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.ErrorOccured, "API: GetDefaultPrintFormatList" + ((AbMenuMaster)vtype).ToString() + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Pulls sales invoices or purchase orders raised by another company for this company,
        /// drops those already recorded here, and maps the source items to local items. Access
        /// requires an authorization row in the source company's own database. If any line item is
        /// unmapped, the unmapped items are returned instead of the data.
        /// </summary>
        public ABServiceRetObject PullDataFromOtherCompany(AbMenuMaster pull_type, string from_company_id, string from_date, string to_date)
        {
            ABServiceRetObject serv_ret = new ABServiceRetObject(APIReturnCode.ErrorOccured, "Error");

            try
            {
                APIExtendedData cur_extended_data = APIExtendedData.GetExtendedData(serv_ret, false, "");
                if (cur_extended_data == null)
                {
                    return serv_ret;
                }

                string json = "";

                // from_company_id is embedded in the SQL text below, so it must pass the GUID
                // check first.
                if (!AbValidateData.IsValidGUID(from_company_id))
                {
                    return new ABServiceRetObject(APIReturnCode.ErrorOccured, "Invalid Company Code");
                }

                //1. Get DB Name from from_company_id
                DataSet set_information_dataset = FABDataService.GetMisc(
                    null,
                    "select e.db_name as from_db_name, c.company_name as from_company_name " +
                    " from ent_company c " +
                    " left outer join ent_enterprise e on e.id = c.enterprise_id " +
                    " where c.id = '" + from_company_id + "'", DatabaseType.Static, out json);

                // A source company that cannot be found in the static database is reported with
                // the same message as a malformed id.
                if (ABConvert.IsEmptyDataSet(set_information_dataset))
                {
                    return new ABServiceRetObject(APIReturnCode.ErrorOccured, "Invalid Company Code");
                }

                DataRow row = set_information_dataset.Tables[0].Rows[0];
                string from_db_name = ABConvert.ToString(row["from_db_name"]);
                string from_company_name = ABConvert.ToString(row["from_company_name"]);

                //2. In the other company check if cur_company is autherized to pull sales data
                var from_db_name_data = new APIExtendedData();
                // This context carries only the source database name. It is used to run queries
                // against the other company's database instead of the caller's.
                from_db_name_data.db_name = from_db_name;

                // Authorization lives in the source database: a row there with company_id equal to
                // the source company and other_company_id equal to the caller's company. Its
                // customer_id and vendor_id say which party in the source company represents the
                // caller.
                set_information_dataset = FABDataService.GetMisc(
                    from_db_name_data,
                    "select m.customer_id, m.vendor_id " +
                    " from con_auth_company_to_pull m " +
                    " where m.company_id = '" + from_company_id + "' and other_company_id = '" + cur_extended_data.company_id + "'", DatabaseType.Online, out json);

                if (ABConvert.IsEmptyDataSet(set_information_dataset))
                {
                    return new ABServiceRetObject(APIReturnCode.ErrorOccured, "Company " + from_company_name + " Not authorize this company to pull sales data");
                }

                // Only the first authorization row is used if several match.
                row = set_information_dataset.Tables[0].Rows[0];
                string customer_id = ABConvert.ToString(row["customer_id"]);
                string vendor_id = ABConvert.ToString(row["vendor_id"]);

                //3. Get the data from Other Company
                if (pull_type == AbMenuMaster.Invoice)
                {
                    // For invoices, the source company must have a customer mapped to the caller;
                    // the pull then returns that customer's sales invoices in the date range.
                    if (!AbValidateData.IsValidGUID(customer_id))
                    {
                        return new ABServiceRetObject(APIReturnCode.ErrorOccured, "Customer Not Mapped for company: " + from_company_name);
                    }

                    set_information_dataset = DataAccess.GetData(
                        from_db_name_data,
                        DatabaseType.Online,
                        DataAccess.GetQuerySubType.PullSalesInvoiceFromOtherCompany, out json,
                        new QueryParamML(ParamTypeML.Guid, from_company_id),
                        new QueryParamML(ParamTypeML.Guid, customer_id),
                        new QueryParamML(ParamTypeML.Date, from_date),
                        new QueryParamML(ParamTypeML.Date, to_date)
                    );
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        serv_ret = new ABServiceRetObject(APIReturnCode.ErrorOccured, json);
                        return serv_ret;
                    }
                    // An empty pull is Success with a message, so no item mapping is attempted.
                    if (ABConvert.IsEmptyDataSet(set_information_dataset))
                    {
                        return new ABServiceRetObject(APIReturnCode.Success, "Data Not Exist");
                    }

                    //Remove from the dataset if already present for new Branch
                    DataSet branch_invoices_dataset = FABDataService.GetMisc(
                        cur_extended_data,
                        "select distinct ref_no " +
                        " from tr_invoice " +
                        " where company_id = '" + cur_extended_data.company_id + "' and vtype = " + AbMenuMaster.PurchaseInvoice.GetHashCode() +
                        " and ifnull(ref_no, '') <> ''",
                        DatabaseType.Online, out json);
                    // If the lookup returns nothing usable, no filtering happens and every pulled
                    // row is kept.
                    if (!AbValidateData.IsNotValidDataSet(branch_invoices_dataset))
                    {
                        // The table is copied, cleared and refilled with only the rows that pass.
                        // Example: pulled vnos INV1 and INV2 with a local purchase invoice whose
                        // ref_no is INV1 leaves only the INV2 rows.
                        DataTable copy_dt = set_information_dataset.Tables[0].Copy();
                        set_information_dataset.Tables[0].Rows.Clear();
                        foreach (DataRow central_invoice_dr in copy_dt.Rows)
                        {
                            DataRow[] branch_invoices_drs = branch_invoices_dataset.Tables[0].Select("ref_no = '" + ABConvert.ToString(central_invoice_dr["vno"]) + "'");
                            if (branch_invoices_drs == null || branch_invoices_drs.Length == 0)
                            {
                                set_information_dataset.Tables[0].Rows.Add(central_invoice_dr.ItemArray);
                            }
                        }
                    }
                }
                else if (pull_type == AbMenuMaster.PurchaseOrder)
                {
                    // Purchase orders use the vendor mapping instead, and duplicates are checked
                    // against the caller's sales orders rather than purchase invoices.
                    if (!AbValidateData.IsValidGUID(vendor_id))
                    {
                        return new ABServiceRetObject(APIReturnCode.ErrorOccured, "Vendor Not Mapped for company: " + from_company_name);
                    }

                    set_information_dataset = DataAccess.GetData(
                        from_db_name_data,
                        DatabaseType.Online,
                        DataAccess.GetQuerySubType.PullPurchaseOrderFromOtherCompany, out json,
                        new QueryParamML(ParamTypeML.Guid, from_company_id),
                        new QueryParamML(ParamTypeML.Guid, vendor_id),
                        new QueryParamML(ParamTypeML.Date, from_date),
                        new QueryParamML(ParamTypeML.Date, to_date)
                    );
                    if (!string.IsNullOrWhiteSpace(json))
                    {
                        serv_ret = new ABServiceRetObject(APIReturnCode.ErrorOccured, json);
                        return serv_ret;
                    }
                    if (ABConvert.IsEmptyDataSet(set_information_dataset))
                    {
                        return new ABServiceRetObject(APIReturnCode.Success, "Data Not Exist");
                    }

                    //Remove from the dataset if already present for new Branch
                    DataSet branch_purchase_orders_dataset = FABDataService.GetMisc(
                        cur_extended_data,
                        "select distinct ref_no " +
                        " from tr_order " +
                        " where company_id = '" + cur_extended_data.company_id + "' and vtype = " + AbMenuMaster.SalesOrder.GetHashCode() +
                        " and ifnull(ref_no, '') <> ''",
                        DatabaseType.Online, out json);
                    if (!AbValidateData.IsNotValidDataSet(branch_purchase_orders_dataset))
                    {
                        DataTable copy_dt = set_information_dataset.Tables[0].Copy();
                        set_information_dataset.Tables[0].Rows.Clear();
                        foreach (DataRow central_purchase_order_dr in copy_dt.Rows)
                        {
                            // A source purchase order counts as already present when a local sales
                            // order carries its vno as ref_no.
                            DataRow[] branch_purchase_orders_drs = branch_purchase_orders_dataset.Tables[0].Select("ref_no = '" + ABConvert.ToString(central_purchase_order_dr["vno"]) + "'");
                            if (branch_purchase_orders_drs == null || branch_purchase_orders_drs.Length == 0)
                            {
                                set_information_dataset.Tables[0].Rows.Add(central_purchase_order_dr.ItemArray);
                            }
                        }
                    }
                }

                // Filtering can leave zero rows, and then the empty table is returned as success
                // without any item mapping.
                if (set_information_dataset.Tables[0].Rows.Count > 0)
                {
                    #region Linking of Items
                    // Item mappings for the source company. The left join keeps mappings whose
                    // local item is missing and substitutes the Guid.Empty text for cur_item_id.
                    DataSet item_mapping_dataset = FABDataService.GetMisc(
                        cur_extended_data,
                        "select map_item.from_item_id, ifnull(cur_item.id, '" + Guid.Empty + "') as cur_item_id, cur_item.name as cur_item_name, cur_item.code as cur_item_code " +
                        " from map_item_across_company map_item " +
                        " left outer join mst_item cur_item on cur_item.id = map_item.item_id " +
                        " where from_company_id = '" + from_company_id + "'", DatabaseType.Online, out json);
                    // Every pulled row whose item_id has a mapping gets the local id, name and
                    // code from the first matching mapping row. Rows without a match are left as
                    // they came from the pull.
                    if (!AbValidateData.IsNotValidDataSet(item_mapping_dataset))
                    {
                        foreach (DataRow set_invoice_dr in set_information_dataset.Tables[0].Rows)
                        {
                            DataRow[] item_mapping_drs = item_mapping_dataset.Tables[0].Select("from_item_id = '" + ABConvert.ToString(set_invoice_dr["item_id"]) + "'");
                            if (item_mapping_drs != null && item_mapping_drs.Length > 0)
                            {
                                set_invoice_dr["cur_item_id"] = item_mapping_drs[0]["cur_item_id"];
                                set_invoice_dr["cur_item_name"] = item_mapping_drs[0]["cur_item_name"];
                                set_invoice_dr["cur_item_code"] = item_mapping_drs[0]["cur_item_code"];
                            }
                        }
                    }
                    #endregion

                    #region Unlinked Item Exists
                    // Rows whose cur_item_id is still empty after the mapping step block the whole
                    // pull.
                    DataRow[] set_invoice_drs = set_information_dataset.Tables[0].Select("cur_item_id = ''");
                    if (set_invoice_drs != null && set_invoice_drs.Length > 0)
                    {
                        #region Invoice
                        // One entry per unmapped line, so an item used on several lines appears
                        // several times. The mapped fields start empty for the caller to fill in.
                        List<AbIUnmappedtemAccrossCompany> unmapped_item = new List<AbIUnmappedtemAccrossCompany>();
                        foreach (DataRow set_invoice_dr in set_invoice_drs)
                        {
                            AbIUnmappedtemAccrossCompany iitem = new AbIUnmappedtemAccrossCompany();
                            iitem.from_item_id = ABConvert.ToString(set_invoice_dr["item_id"]);
                            iitem.from_item_name = ABConvert.ToString(set_invoice_dr["item_name"]);
                            iitem.from_item_code = ABConvert.ToString(set_invoice_dr["item_code"]);
                            iitem.from_item_barcode = ABConvert.ToString(set_invoice_dr["item_barcode"]);
                            iitem.mapped_item_id = "";
                            iitem.mapped_item_name = "";
                            unmapped_item.Add(iitem);
                        }

                        // The unmapped list is sent in JsonDataTable with ErrorOccured, so callers
                        // must inspect this payload instead of treating the error as a plain
                        // failure.
                        serv_ret.JsonDataTable = ABConvert.ClassToJson(unmapped_item);
                        serv_ret.Message = "Unmapped Item Found";
                        serv_ret.ReturnCode = APIReturnCode.ErrorOccured;
                        return serv_ret;
                        #endregion
                    }
                    #endregion
                }

                serv_ret.JsonDataTable = ABConvert.DataTableToJSon(set_information_dataset.Tables[0]);
                return AbGeneralFunction.ReturnOK(serv_ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                serv_ret = new ABServiceRetObject(APIReturnCode.ErrorOccured, "API: PullDataFromOtherCompany" + Environment.NewLine + ex.Message.ToString());
            }

            // Reached only after the catch block has replaced serv_ret; every successful or early
            // path returns inside the try.
            return serv_ret;
        }

        /// <summary>
        /// Runs staged data conversions on the offline database and returns how many stages it
        /// completed. Passing the last completed stage lets a caller skip stages that were already
        /// done. Returns 0 when there is no request context or CurrentStage is already 1 or more.
        /// </summary>
        public int UpdateOfflineMDB(int CurrentStage)
        {
            APIExtendedData extended_data = APIExtendedData.GetExtendedData(new ABServiceRetObject(APIReturnCode.ErrorOccured, "Error"), false, "");
            if (extended_data == null)
            {
                return 0;
            }

            string json = "";
            int number_of_steps = 0;

            DataSet data = null;
            // Stage one fills ag_bill_no and ag_bill_date on the matching tr_invoice return types
            // that still lack a bill number. The values are copied from the parent invoice linked
            // through tr_linkage.
            if (CurrentStage < 1)
            {
                //19-09-2017 - Fill the ag_bill_no for Retailer Sales Return from the premium conversion
                data = FABDataService.GetMisc(extended_data,
                                    "select ret.id as ret_id, i.ref_vno, i.vno, i.vdate " +
                                    " from tr_invoice ret " +
                                    " left outer join tr_linkage inv_vs_ret on inv_vs_ret.vid = ret.id " +
                                    " left outer join tr_invoice i on i.id = inv_vs_ret.parent_vid " +
                                    " where ret.vtype in (8, 5, 6) and ret.ag_bill_no is null " +
                                    " and inv_vs_ret.parent_vtype = 4 "
                                    , DatabaseType.Online, out json);

                if (!AbValidateData.IsNotValidDataSet(data))
                {
                    foreach (DataRow dr in data.Tables[0].Rows)
                    {
                        // The parent's ref_vno is preferred; when it is blank the parent's own vno
                        // is used.
                        string bill_no = ABConvert.ToString(dr["ref_vno"]);

                        if (string.IsNullOrWhiteSpace(bill_no))
                        {
                            bill_no = ABConvert.ToString(dr["vno"]);
                        }

                        // Single quotes are doubled so the bill number stays inside its string
                        // literal. The date is written in invariant MM/dd/yyyy form between #
                        // marks, the Access date literal form, so the result does not depend on
                        // the server culture.
                        FABDataService.ExecuteMisc(extended_data, "update tr_invoice set ag_bill_no = '" + (bill_no ?? "").Replace("'", "''") + "', ag_bill_date = #" + ABConvert.ToDateTime(dr["vdate"]).ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "#" +
                                                                  "  where id = '" + ABConvert.ToGuid(dr["ret_id"]) + "' ", DatabaseType.Online, null);
                    }
                }

                //Add the current stage for which records conversion is complete
                number_of_steps = 1;
            }

            return number_of_steps;
        }

        /// <summary>
        /// Marks a document as cancelled. UpdateDocumentStatus queues the status change and
        /// validates it, and SetData commits it; a notification goes out only under the new mail
        /// system and only after the commit.
        /// </summary>
        public ABServiceRetObject CancelDocument(AbMenuMaster voucher_type, string voucher_id, string voucher_no, string remark)
        {
            List<SetDataInfo> set_info = new List<SetDataInfo>();

            ABServiceRetObject serv_ret = new ABServiceRetObject(APIReturnCode.ErrorOccured, "Error");

            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(serv_ret, false, "");
                if (extended_data == null)
                {
                    return serv_ret;
                }

                // A non-success result here returns before anything is written, because the queued
                // changes are committed only by the SetData call below.
                serv_ret = FABDataService.UpdateDocumentStatus(extended_data, voucher_type, voucher_id, voucher_no, remark, AbDocumentStatus.Cancelled, false, set_info);
                if (serv_ret.ReturnCode != APIReturnCode.Success)
                {
                    return serv_ret;
                }

                serv_ret = DataAccess.SetData(extended_data, set_info);
                if (serv_ret.ReturnCode != APIReturnCode.Success)
                {
                    return serv_ret;
                }

                if (ABEmailUtility.UseNewMailSystem)
                {
                    ABNotificationUtility.SendVoucherNotification(extended_data, voucher_type, voucher_id, ABDocumentEvent.Cancelled, ABNotificationType.AsApplicable, "");
                }

                return serv_ret;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.ErrorOccured, "API: CancelDocument " + voucher_type.ToString() + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Mirror of CancelDocument that sets the Restored status. It sends no notification under
        /// either mail system.
        /// </summary>
        public ABServiceRetObject RestoreDocument(AbMenuMaster voucher_type, string voucher_id, string voucher_no, string remark)
        {
            List<SetDataInfo> set_info = new List<SetDataInfo>();

            ABServiceRetObject serv_ret = new ABServiceRetObject(APIReturnCode.ErrorOccured, "Error");

            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(serv_ret, false, "");
                if (extended_data == null)
                {
                    return serv_ret;
                }

                serv_ret = FABDataService.UpdateDocumentStatus(extended_data, voucher_type, voucher_id, voucher_no, remark, AbDocumentStatus.Restored, false, set_info);
                if (serv_ret.ReturnCode != APIReturnCode.Success)
                {
                    return serv_ret;
                }

                serv_ret = DataAccess.SetData(extended_data, set_info);
                if (serv_ret.ReturnCode != APIReturnCode.Success)
                {
                    return serv_ret;
                }

                return serv_ret;
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.ErrorOccured, "API: RestoreDocument " + voucher_type.ToString() + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Only a null table name is rejected here; an empty name and all further checks are left
        /// to FABUtilityService.
        /// </summary>
        public ABServiceRetObject GetAllRecordsForTable(string table_name, DatabaseType db_type)
        {
            if (table_name == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : table_name");
            }

            return FABUtilityService.GetAllRecordsForTable(table_name, db_type);
        }

        /// <summary>
        /// Always reports Success with a fixed message and no data.
        /// </summary>
        public ABServiceRetObject GetBackupConstantsFromAlignBook()
        {
            return new ABServiceRetObject(APIReturnCode.Success, "Nothing Available");
        }

        /// <summary>
        /// Queues one notification per recipient in a comma-separated list of user ids and commits
        /// them together, so a failure while queuing writes none of them.
        /// </summary>
        public ABServiceRetObject Save_NotificationUserToUser(AbINotification notification)
        {
            if (notification == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : notification");
            }
            // The sender is rejected when its id converts to Guid.Empty.
            if (ABConvert.ToGuid(notification.from_user_id) == Guid.Empty)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : from_user_id");
            }
            if (string.IsNullOrWhiteSpace(notification.to_user_id))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : to_user_id");
            }

            ABServiceRetObject serv_ret = new ABServiceRetObject(APIReturnCode.ErrorOccured, "Error");

            List<SetDataInfo> set_info = new List<SetDataInfo>();

            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(serv_ret, false, "");
                if (extended_data == null)
                {
                    return serv_ret;
                }

                // Each piece has single quotes removed and is trimmed before the GUID check.
                // Example: "'a', b , x" with a and b valid GUIDs queues two notifications and
                // skips x without error. A repeated id is queued again.
                foreach (string to_user_id in notification.to_user_id.Split(','))
                {
                    if (AbValidateData.IsValidGUID(to_user_id.Replace("'", "").Trim()))
                    {
                        // The three zero arguments are passed unchanged to Save_Notification for
                        // every recipient.
                        serv_ret = FABDataService.Save_Notification(extended_data, 0, 0, 0, notification, to_user_id.Replace("'", "").Trim(), set_info);
                        if (serv_ret.ReturnCode != APIReturnCode.Success)
                        {
                            return serv_ret;
                        }
                    }
                }

                // If no piece was a valid GUID, set_info is empty and this commit is still
                // attempted.
                serv_ret = DataAccess.SetData(extended_data, set_info);
                if (serv_ret.ReturnCode != APIReturnCode.Success)
                {
                    return serv_ret;
                }
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.ErrorOccured, "API: Save_NotificationUserToUser" + Environment.NewLine + ex.Message.ToString());
            }
            // On success a fresh Success result with an empty message is returned, not the SetData
            // result.
            return new ABServiceRetObject(APIReturnCode.Success, "");
        }
    }
}
