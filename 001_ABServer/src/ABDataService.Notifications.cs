/*
 * Notification and audit-remark endpoints of the service class. Nearly every method first resolves
 * the caller's context through APIExtendedData.GetExtendedData and returns the prepared reply
 * object unchanged when that yields null. Reads go through DataAccess.GetData or
 * FABDataService.GetMisc and return the first table as JSON. Writes are queued as SetDataInfo
 * entries in a list that a single DataAccess.SetData call applies at the end. Failures come back
 * as return codes rather than exceptions: a non-blank error reason becomes UnexpectedError, an
 * empty result usually becomes NoResultFound, and a caught exception is logged and wrapped with
 * the method name.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Web;
using ABGeneral;
using Integration;
using StackExchange.Redis;
using SendGrid; 
using System.Net.Mail;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;

using BxBase = System.Int64;
using System.Data;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using System.Reflection;
using System.Drawing.Printing;
using System.IO.Compression;
using System.Security.Permissions;
using System.Security.Principal;
using System.Runtime.InteropServices;
using Newtonsoft.Json.Serialization;
using System.Security.Authentication;
using System.Drawing.Drawing2D;
using RestSharp;
using RestSharp.Authenticators;
using System.Data.Odbc;
using System.Web.UI;
using System.Web.SessionState;
using System.ServiceModel.Web;

namespace ABServer
{
	public partial class ABDataService : IABDataService
	{

		#region Notification

		/// <summary>
		/// Sends one message from the calling guest user to every user that the static-database
		/// lookup returns for that guest. Each recipient gets its own notification, and all of them
		/// are written together.
		/// </summary>
		public ABServiceRetObject Save_NotificationFromGuestUser(string notification)
        {
            // Only null is rejected here; an empty or blank message still goes on to be saved for
            // every recipient.
            if (notification == null)
                return new ABServiceRetObject(APIReturnCode.InvalidValue, "Invalid Input : notification");

            // The reply starts as UnexpectedError and is passed to GetExtendedData, so when that
            // returns null the method hands back this same object in whatever state it then holds.
            var _r = new ABServiceRetObject(APIReturnCode.UnexpectedError, "Error");
            // Collects the writes that each Save_Notification call queues, so nothing reaches the
            // database until the single SetData at the end.
            var _lst_udi = new List<SetDataInfo>();

            try
            {
                var _ext = APIExtendedData.GetExtendedData(_r);

                if (_ext == null)
                    return _r;
                

                string _tmp_error_reason = string.Empty;
				
                // Reads the static database with no context object and is keyed only by the
                // guest's user_id. Each returned row supplies a recipient user_id and its
                // enterprise_id.
                var _ds = DataAccess.GetData(null, DatabaseType.Static, DataAccess.GetQuerySubType.GetUserListForGuestUserForNotification, out _tmp_error_reason, new QueryParamML[]{
                        new QueryParamML(ParamTypeML.Guid, _ext.user_id),
                        });

                if (!string.IsNullOrWhiteSpace(_tmp_error_reason))
                    return new ABServiceRetObject(APIReturnCode.UnexpectedError, _tmp_error_reason);
                // A guest with no linked users gets NoResultFound and nothing is queued.
                if (ABConvert.IsEmptyDataSet(_ds))
                    return new ABServiceRetObject(APIReturnCode.NoResultFound, "No user exist for getting notification");
                
                foreach (DataRow dr in _ds.Tables[0].Rows)
                {
                    var _info = new AbINotification();
                    _info.from_user_id = _ext.user_id;
                    _info.message = notification;
                    _info.to_user_id = ABConvert.ToString(dr["user_id"]);
                    // The shared context is overwritten per row, so each Save_Notification sees
                    // the recipient's enterprise. After the loop, _ext still carries the
                    // enterprise of the last row when SetData runs.
                    _ext.enterprise_id = ABConvert.ToString(dr["enterprise_id"]);                                
                    // Zeros are passed for enterprise_type, product_type and is_trial, and the
                    // recipient id is also passed on its own. Each call appends to the shared
                    // _lst_udi.
                    _r = FABDataService.Save_Notification(_ext, 0, 0, 0, _info, ABConvert.ToString(dr["user_id"]), _lst_udi);
                    // The first failure ends the loop early, and because SetData is never reached,
                    // none of the notifications queued so far are written.
                    if (_r.ReturnCode != APIReturnCode.ExpectedValue)
                        return _r;

                }

                
                // Applies all queued notifications in one call, and its result becomes the reply.
                return DataAccess.SetData(_ext, _lst_udi);

            }
            catch (Exception ex)
            {
                // The exception is logged before the reply is built, so the caller gets only the
                // message text prefixed with the API name.
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnexpectedError, "API: Save_NotificationFromGuestUser" + System.Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Builds its own context instead of calling GetExtendedData and saves a single
        /// notification with blank sender and recipient ids. The enterprise_type, product_type and
        /// is_trial values are passed through to Save_Notification unchanged.
        /// </summary>
        public ABServiceRetObject Save_NotificationFromFentemex(int enterprise_type, int product_type, Int32 is_trial, string message)
        {
            var _r = new ABServiceRetObject(APIReturnCode.UnexpectedError, "Error");
            var _lst_udi = new List<SetDataInfo>();

            try
            {
                var _ext = new APIExtendedData();
                // No caller identity is resolved here; the only field set on the context is
                // db_name.
                _ext.db_name = "demo";

                var _info = new AbINotification();
                _info.from_user_id = "";
                _info.to_user_id = "";
                _info.message = message;

                // The empty string stands in the recipient argument position that the guest-user
                // path fills with a real user id.
                _r = FABDataService.Save_Notification(_ext, enterprise_type,product_type,is_trial, _info, "", _lst_udi);
                if (_r.ReturnCode != APIReturnCode.ExpectedValue)
                    return _r;

                return DataAccess.SetData(_ext, _lst_udi);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnexpectedError, "API: Save_NotificationFromFentemex" + System.Environment.NewLine + ex.Message.ToString());
            }
        }

		#endregion

		#region Notification

		/// <summary>
		/// Lists the email/SMS templates of the caller's enterprise and company for one menu type,
		/// optionally narrowed to a single template id.
		/// </summary>
		public ABServiceRetObject GetNotificationTemplate(AbMenuMaster vtype, string id)
        {
            var _r = new ABServiceRetObject(APIReturnCode.UnexpectedError, "Error");
            // None is rejected before any context lookup, so no database work happens for it.
            if (vtype == AbMenuMaster.None)
                return new ABServiceRetObject(APIReturnCode.InvalidValue, "Invalid Input : vtype");

            try
            {
                var _ext = APIExtendedData.GetExtendedData(_r);

                if (_ext == null)
                    return _r;                
                
                string _tmp_error_reason = string.Empty;

                string _where_query = "";
                // An id that converts to Guid.Empty adds no id filter, so every template for the
                // vtype is returned. A valid id yields at most the rows with that id.
                Guid _template_id = ABConvert.ToGuid(id);
                if (_template_id != Guid.Empty)
                {
                    // The filter is built from the converted Guid's text, not from the raw id
                    // string.
                    _where_query = _where_query + " and t.id = '" + _template_id.ToString() + "'";
                }

                // Two SQL texts go into one Query, and which one runs is decided inside GetMisc.
                // The first wraps mode in IFNULL before GetEnumCaseQuery turns it into mode_name,
                // while the second passes t.mode to GetEnumCaseQueryMDB. Both filter on
                // vtype.GetHashCode(), which is the enum's integer value, and sort by name.
                var _ds = FABDataService.GetMisc(_ext,
                    new Query(
                        " select t.id, t.name, t.mode, " + DataAccess.GetEnumCaseQuery(typeof(ABCommunicationMode), "IFNULL(t.mode, 0)") + " as mode_name " +
                                    " from con_setup_email_sms_template t " +
                                    " where t.enterprise_id = '" + _ext.enterprise_id + "' and t.company_id = '" + _ext.company_id + "' and t.vtype = " + vtype.GetHashCode() + _where_query +
                                    " order by t.name " 
                        ,
                        " select t.id, t.name, t.mode, " + DataAccess.GetEnumCaseQueryMDB(typeof(ABCommunicationMode), "t.mode") + " as mode_name " +
                                    " from con_setup_email_sms_template t " +
                                    " where t.enterprise_id = '" + _ext.enterprise_id + "' and t.company_id = '" + _ext.company_id + "' and t.vtype = " + vtype.GetHashCode() + _where_query +
                                    " order by t.name "
                    ),
                                    DatabaseType.Online,
                                    out _tmp_error_reason, true);
                 
                if (!string.IsNullOrWhiteSpace(_tmp_error_reason))
                    return new ABServiceRetObject(APIReturnCode.UnexpectedError, _tmp_error_reason);

                if (ABConvert.IsEmptyDataSet(_ds))
                    return new ABServiceRetObject(APIReturnCode.NoResultFound, "Data Not Exist");
                
                // Only the first table of the data set is serialized.
                _r.JsonDataTable = ABConvert.DataTableToJSon(_ds.Tables[0]);
                return AbGeneralFunction.ReturnOK(_r);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnexpectedError, "API: GetNotificationTemplate" + System.Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Returns the pending notifications for a user, filtered by the enterprise_type,
        /// product_type and is_trial values supplied by the caller.
        /// </summary>
        public ABServiceRetObject Get_PendingNotification(string user_id, int enterprise_type, int product_type, int is_trial)
        {
            var _r = new ABServiceRetObject(APIReturnCode.UnexpectedError, "Error");

            // user_id must be non-null and must convert to a non-empty GUID; anything else is
            // rejected before any context lookup.
            if ((user_id == null) || (ABConvert.ToGuid(user_id) == Guid.Empty))
                return new ABServiceRetObject(APIReturnCode.InvalidValue, "Invalid Input : user_id");
            
            try
            {
                var _ext = APIExtendedData.GetExtendedData(_r);

                if (_ext == null)
                    return _r;
                
                string _tmp_error_reason = string.Empty;
                // These parameters are positional and must stay in the order the
                // Get_PendingNotification query expects. user_id is sent as a string while
                // enterprise_id is sent as a Guid.
                var _ds = DataAccess.GetData(_ext, DatabaseType.Online, DataAccess.GetQuerySubType.Get_PendingNotification, out _tmp_error_reason, new QueryParamML[]{
                        new QueryParamML(ParamTypeML.String, user_id),
                        new QueryParamML(ParamTypeML.Guid, _ext.enterprise_id),                        
                        new QueryParamML(ParamTypeML.Int, enterprise_type),
                        new QueryParamML(ParamTypeML.Int, product_type),
                        new QueryParamML(ParamTypeML.Int, is_trial)
                        });
                if (!string.IsNullOrWhiteSpace(_tmp_error_reason))
                    return new ABServiceRetObject(APIReturnCode.UnexpectedError, _tmp_error_reason);
                if (ABConvert.IsEmptyDataSet(_ds))
                    return new ABServiceRetObject(APIReturnCode.NoResultFound, "Data Not Exist");

                _r.JsonDataTable = ABConvert.DataTableToJSon(_ds.Tables[0]);
                
                return AbGeneralFunction.ReturnOK(_r);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnexpectedError, "API: Get_PendingNotification" + System.Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Returns rows from the GetPendingAssetNo query for the caller's enterprise and company.
        /// The asset item filter and the excluded record filter each apply only when a valid GUID
        /// is given.
        /// </summary>
        public ABServiceRetObject GetPendingAssetNo(string asset_item_id, string vid)
        {
            var _r = new ABServiceRetObject(APIReturnCode.UnexpectedError, "Error");
            if (asset_item_id == null)
                return new ABServiceRetObject(APIReturnCode.InvalidValue, "Invalid Input : asset_item_id");

            if (vid == null)
                return new ABServiceRetObject(APIReturnCode.InvalidValue, "Invalid Input : vid");

            try
            {
                // Uses the three-argument overload of GetExtendedData, as the audit-remark readers
                // below also do.
                var _ext = APIExtendedData.GetExtendedData(_r, false, "");

                if (_ext == null)
                    return _r;




                string _where_asset_item = "";
                string _where_id = "";
                


                string _tmp_error_reason = "";
                
                


                // A non-GUID asset_item_id leaves the filter blank, so the query is not narrowed
                // by item.
                if (AbValidateData.IsValidGUID(asset_item_id))
                {
                    _where_asset_item = _where_asset_item + " and item_id = '" + asset_item_id + "' ";
                }

                // When vid is a valid GUID, the row with that id is left out of the result.
                if (AbValidateData.IsValidGUID(vid))
                {
                    _where_id = _where_id + " and id <> '" + vid + "' ";
                }
                // The two ReplaceInQuery values are spliced into the query text as whole clauses;
                // each is either empty or begins with " and ".
                var _ds = DataAccess.GetData(_ext, DatabaseType.Online, DataAccess.GetQuerySubType.GetPendingAssetNo, out _tmp_error_reason, new QueryParamML[]{
                        new QueryParamML(ParamTypeML.Guid, _ext.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, _ext.company_id),
                        new QueryParamML(ParamTypeML.ReplaceInQuery, _where_asset_item),
                        new QueryParamML(ParamTypeML.ReplaceInQuery, _where_id)                    
                        });

                if (!string.IsNullOrWhiteSpace(_tmp_error_reason))
                    return new ABServiceRetObject(APIReturnCode.UnexpectedError, _tmp_error_reason);

                // Unlike the other readers here, no data still returns OK, just without
                // JsonDataTable.
                if (AbValidateData.IsNotValidDataSet(_ds))
                    return AbGeneralFunction.ReturnOK(_r);

                _r.JsonDataTable = ABConvert.DataTableToJSon(_ds.Tables[0]);


                return AbGeneralFunction.ReturnOK(_r);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnexpectedError, "API: GetPendingAssetNo" + System.Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Returns the count of pending notifications as text in IDValue, using the same parameters
        /// and validation as Get_PendingNotification.
        /// </summary>
        public ABServiceRetObject Get_PendingNotificationCount(string user_id, int enterprise_type, int product_type, int is_trial)
        {
            var _r = new ABServiceRetObject(APIReturnCode.UnexpectedError, "Error");

            if ((user_id == null) || (ABConvert.ToGuid(user_id) == Guid.Empty))
                return new ABServiceRetObject(APIReturnCode.InvalidValue, "Invalid Input : user_id");

            try
            {
                var _ext = APIExtendedData.GetExtendedData(_r);

                if (_ext == null)
                    return _r;

               
                string _tmp_error_reason = string.Empty;
				
                var _ds = DataAccess.GetData(_ext, DatabaseType.Online, DataAccess.GetQuerySubType.Get_PendingNotificationCount, out _tmp_error_reason, new QueryParamML[]{
                        new QueryParamML(ParamTypeML.String, user_id),
                        new QueryParamML(ParamTypeML.Guid, _ext.enterprise_id),
                        new QueryParamML(ParamTypeML.Int, enterprise_type),
                        new QueryParamML(ParamTypeML.Int, product_type),
                        new QueryParamML(ParamTypeML.Int, is_trial)
                        });
                if (!string.IsNullOrWhiteSpace(_tmp_error_reason))
                    return new ABServiceRetObject(APIReturnCode.UnexpectedError, _tmp_error_reason);

                // An empty result is reported as a count of "0" with OK, not as NoResultFound.
                if (ABConvert.IsEmptyDataSet(_ds))
                {
                    _r.IDValue = "0";
                    return AbGeneralFunction.ReturnOK(_r);
                }

                // Reads notification_count from the first row only. For example, a stored value of
                // 7 becomes IDValue "7".
                _r.IDValue = ABConvert.ToInt32(_ds.Tables[0].Rows[0]["notification_count"]).ToString();
                return AbGeneralFunction.ReturnOK(_r);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnexpectedError, "API: Get_PendingNotificationCount" + System.Environment.NewLine + ex.Message.ToString());
            }
        }        
        /// <summary>
        /// Records that a user has read a notification by queueing one MarkRead_Notification write
        /// and applying it.
        /// </summary>
        public ABServiceRetObject MarkRead_Notification(string notification_id , string user_id)
        {
            if (notification_id == null)
                return new ABServiceRetObject(APIReturnCode.InvalidValue, "Invalid Input : notification_id");

            var _r = new ABServiceRetObject(APIReturnCode.UnexpectedError, "Error");
            var _lst_udi = new List<SetDataInfo>();

            try
            {
                var _ext = APIExtendedData.GetExtendedData(_r);

                if (_ext == null)
                    return _r;                


                // Each call generates a new GUID and timestamps it with the server's local time,
                // so marking the same notification twice queues two separate writes.
                _lst_udi.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.MarkRead_Notification, new QueryParamML[]{
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, _ext.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, _ext.company_id),
                        new QueryParamML(ParamTypeML.Guid, notification_id),
                        new QueryParamML(ParamTypeML.Guid, user_id),
                        }));
                
                return DataAccess.SetData(_ext, _lst_udi);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnexpectedError, "API: MarkRead_Notification" + System.Environment.NewLine + ex.Message.ToString());
            }
        }

		#endregion

		#region Audit Remark

		/// <summary>
		/// Stores one audit remark for the caller's enterprise and company, using the user_id
		/// carried inside the remark object.
		/// </summary>
		public ABServiceRetObject Save_AuditRemark(AbIAuditRemark audit_remark)
        {
            if (audit_remark == null)
                return new ABServiceRetObject(APIReturnCode.InvalidValue, "Invalid Input : audit_remark");

            var _r = new ABServiceRetObject(APIReturnCode.UnexpectedError, "Error");
            var _lst_udi = new List<SetDataInfo>();

            try
            {
                var _ext = APIExtendedData.GetExtendedData(_r);

                if (_ext == null)
                    return _r;                

                // The trailing 50 and 300 are size arguments for subject and remark. status and
                // type are stored as their enum integer values.
                _lst_udi.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveAuditRemark, new QueryParamML[]{
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, _ext.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, _ext.company_id),
                        new QueryParamML(ParamTypeML.Guid, audit_remark.user_id),                        
                        new QueryParamML(ParamTypeML.String, audit_remark.subject, 50),
                        new QueryParamML(ParamTypeML.String, audit_remark.remark, 300),
                        new QueryParamML(ParamTypeML.Int, audit_remark.status.GetHashCode()),
                        new QueryParamML(ParamTypeML.Int, audit_remark.type.GetHashCode()),                        
                        }));
                

                return DataAccess.SetData(_ext, _lst_udi);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnexpectedError, "API: Save_AuditRemark" + System.Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Stores one action against an existing audit remark. When the action closes the remark,
        /// it also updates that remark's status.
        /// </summary>
        public ABServiceRetObject Save_AuditRemarkAction(AbIAuditRemarkAction audit_remark_action)
        {
            if (audit_remark_action == null)
                return new ABServiceRetObject(APIReturnCode.InvalidValue, "Invalid Input : audit_remark_action");

            var _r = new ABServiceRetObject(APIReturnCode.UnexpectedError, "Error");
            var _lst_udi = new List<SetDataInfo>();

            try
            {
                var _ext = APIExtendedData.GetExtendedData(_r);

                if (_ext == null)
                    return _r;

                // The action is attributed to the calling user from the context, not to any user
                // field on the input.
                _lst_udi.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveAuditRemarkAction, new QueryParamML[]{
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, _ext.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, _ext.company_id),
                        new QueryParamML(ParamTypeML.Guid, audit_remark_action.audit_id),                        
                        new QueryParamML(ParamTypeML.String, audit_remark_action.remark, 300),
                        new QueryParamML(ParamTypeML.Int, audit_remark_action.status.GetHashCode()),
                        new QueryParamML(ParamTypeML.Guid, _ext.user_id),
                        }));

                // Only Closed queues the second write, after the action entry, so both are applied
                // by the same SetData call.
                if (audit_remark_action .status == ABAccountsTaskStatus.Closed)
                {
                    _lst_udi.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdateAuditRemarkStatus, new QueryParamML[]{
                        new QueryParamML(ParamTypeML.Guid, audit_remark_action.audit_id),                                              
                        new QueryParamML(ParamTypeML.Int, audit_remark_action.status.GetHashCode()),
                        }));
                }
                return DataAccess.SetData(_ext, _lst_udi);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnexpectedError, "API: Save_AuditRemarkAction" + System.Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Lists audit remarks of one type for the caller's enterprise and company, optionally
        /// narrowed to one user and to pending status.
        /// </summary>
        public ABServiceRetObject GetPendingAuditRemark(string user_id , ABAuditRemarkType type , bool pending_only)
        {
            var _r = new ABServiceRetObject(APIReturnCode.UnexpectedError, "Error");

            try
            {
                var _ext = APIExtendedData.GetExtendedData(_r, false, "");

                if (_ext == null)
                    return _r;




                
                string _tmp_error_reason = string.Empty;
                string _where = "";
                // The type filter is always added. For example, type code 2 with pending_only and
                // a valid user gives " and r.type = 2 and user_id = '…' and r.status = " followed
                // by Pending's integer value.
                _where += " and r.type = "  +type.GetHashCode();
                // An invalid or null user_id adds no user filter, so remarks for all users are
                // returned.
                if (AbValidateData.IsValidGUID(user_id))
                {
                    _where = _where + " and user_id = '" + user_id + "'";
                }
                if (pending_only)
                {
                    _where += " and r.status = " + ABAccountsTaskStatus.Pending.GetHashCode();
                }

                var _ds = DataAccess.GetData(_ext, DatabaseType.Online, DataAccess.GetQuerySubType.GetPendingAuditRemark, out _tmp_error_reason, new QueryParamML[]{
                        new QueryParamML(ParamTypeML.Guid, _ext.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, _ext.company_id),
                        new QueryParamML(ParamTypeML.ReplaceInQuery, _where)
                        });

                if (!string.IsNullOrWhiteSpace(_tmp_error_reason))
                    return new ABServiceRetObject(APIReturnCode.UnexpectedError, _tmp_error_reason);
                // An empty result becomes NoResultFound, unlike GetPendingAssetNo, which returns
                // OK.
                if (ABConvert.IsEmptyDataSet(_ds))
                return new ABServiceRetObject(APIReturnCode.NoResultFound, "No data");

                _r.JsonDataTable = ABConvert.DataTableToJSon(_ds.Tables[0]);
                                
				return AbGeneralFunction.ReturnOK(_r);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnexpectedError, "API: GetPendingAuditRemark" + System.Environment.NewLine + ex.Message.ToString());
            }
        }
		
		/// <summary>
		/// Returns the audit remark report for the caller's enterprise and company without any
		/// extra filtering.
		/// </summary>
		public ABServiceRetObject GetAuditRemarkReport()
        {
            var _r = new ABServiceRetObject(APIReturnCode.UnexpectedError, "Error");

            try
            {
                var _ext = APIExtendedData.GetExtendedData(_r, false, "");

                if (_ext == null)
                    return _r;




                
                string _tmp_error_reason = string.Empty;
                // Stays empty, so the ReplaceInQuery parameter adds nothing to the report query.
                string _where = "";
                


                var _ds = DataAccess.GetData(_ext, DatabaseType.Online, DataAccess.GetQuerySubType.GetAuditRemarkReport, out _tmp_error_reason, new QueryParamML[]{
                        new QueryParamML(ParamTypeML.Guid, _ext.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, _ext.company_id),
                        new QueryParamML(ParamTypeML.ReplaceInQuery, _where)
                        });

                if (!string.IsNullOrWhiteSpace(_tmp_error_reason))
                    return new ABServiceRetObject(APIReturnCode.UnexpectedError, _tmp_error_reason);
                if (ABConvert.IsEmptyDataSet(_ds))
                return new ABServiceRetObject(APIReturnCode.NoResultFound, "No data");

                _r.JsonDataTable = ABConvert.DataTableToJSon(_ds.Tables[0]);
                

                
                return AbGeneralFunction.ReturnOK(_r);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnexpectedError, "API: GetAuditRemarkReport" + System.Environment.NewLine + ex.Message.ToString());
            }
        }

		#endregion

	}

}
