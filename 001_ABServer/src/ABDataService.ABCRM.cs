/*
 * Serves the CRM calls of the data service: lists of leads, tasks, appointments and customer-care
 * tickets; saving, showing and deleting tasks, appointments and tickets; ticket actions;
 * communications; and click-to-call. Most public methods first get the caller's extended data from
 * APIExtendedData. They pass in a preset InternalError result, so a failed authentication is
 * returned as that same object. They then either hand off to FABCRMService, FABDataService or
 * FABEnterpriseService, or run a stored or inline query and return the first table as JSON.
 * Data-layer errors come back as text and become InternalError results. Exceptions inside the try
 * blocks are logged and reported with the method name in front. The show, delete and short-list
 * methods hand off at once and fetch no extended data here.
 */
using System;
using System.Data;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using ABGeneral;
using System.Data.SqlTypes;
using System.Security.Cryptography;
using System.Net.Mail;

namespace ABServer
{
    partial class ABDataService : IABDataService
    {
        #region Lead

        /// <summary>
        /// Lists leads between the filter's dates for the caller's enterprise and company as a JSON
        /// table. Callers who are not admins see only leads that have a collaborator contact whose
        /// office phone equals their own phone number. Admins see every lead in the range. The
        /// filter object is changed in place, because its dates are overwritten before the query
        /// runs.
        /// </summary>
        public ABServiceRetObject ABCRM_ManageLead(ABCRMManageFilter filter)
        {
            // Preset failure result. GetExtendedData receives this object, so when authentication
            // fails the method returns it as GetExtendedData left it, without building a new one.
            ABServiceRetObject OutObject = new ABServiceRetObject(APIReturnCode.InternalError, "Error");
            // Widens the range to whole days. If the same day is given at both ends, the window
            // runs from that day's first moment to its last, so rows stamped late on the last day
            // are still inside.
            filter.from_date = ABConvert.ToDateTime_DayStart(filter.from_date);
            filter.to_date = ABConvert.ToDateTime_DayEnd(filter.to_date);
            try
            {
                // Authenticate and get context - Start

                APIExtendedData extended_data = APIExtendedData.GetExtendedData(OutObject, false, "");
                // A null context means authentication failed. Nothing below runs, so no query is
                // issued without an enterprise and company.
                if (extended_data == null)
                {
                    return OutObject; // Authentication failed.
                }
                // Authenticate and get context - End

                string sqlCommand = string.Empty;
                string appendArg = "";
                // IsAdmin decides whether the visibility clause is added. For admins appendArg
                // stays empty and the stored query runs unrestricted apart from enterprise,
                // company and dates.
                if (!FABConfigurationService.IsAdmin(extended_data))
                {
                    // A correlated subquery counts the collaborators of lead l whose contact has
                    // an off_phone equal to the caller's phone, and the lead is kept only when
                    // that count is above zero. The phone is escaped and wrapped in single quotes,
                    // and a missing phone becomes an empty literal instead of throwing. The clause
                    // names alias l, so it has to land where the stored lead query has that alias
                    // in scope.
                    appendArg = " and (select count(*) from abcrm_collaborators left outer join abcrm_mst_contact on abcrm_mst_contact.id = abcrm_collaborators.contact_id where abcrm_collaborators.vid = l.id and abcrm_mst_contact.off_phone = '" + MySql.Data.MySqlClient.MySqlHelper.EscapeString(extended_data.user_phone_no ?? "") + "') > 0 ";
                }
                // The parameters are positional: enterprise, company, from date, to date, then the
                // clause text. The clause is spliced into the stored ABCRM_ManageLead query
                // through ReplaceInQuery rather than bound as a value, so its text becomes part of
                // the SQL itself.
                DataSet rsMain = DataAccess.GetData(extended_data, DatabaseType.Online, DataAccess.GetQuerySubType.ABCRM_ManageLead, out sqlCommand, new QueryParamML[] {
                                new QueryParamML (ParamTypeML.Guid, extended_data.enterprise_id),
                                new QueryParamML (ParamTypeML.Guid, extended_data.company_id),
                                new QueryParamML (ParamTypeML.Date, filter.from_date),
                                new QueryParamML (ParamTypeML.Date, filter.to_date),
                                new QueryParamML (ParamTypeML.ReplaceInQuery, appendArg),
                            });
                // GetData reports failure through the out text, not through an exception. Any
                // non-blank text is sent back as the InternalError message.
                if (!string.IsNullOrWhiteSpace(sqlCommand))
                {
                    return new ABServiceRetObject(APIReturnCode.InternalError, sqlCommand);
                }
                // No rows counts as success with an empty message and no JsonDataTable. Callers
                // must treat a missing table as an empty list, not as an error.
                if (ABConvert.IsEmptyDataSet(rsMain))
                {
                    return new ABServiceRetObject(APIReturnCode.OK, "");
                }

                // Only the first table of the result set is turned into JSON; any further tables
                // are ignored.
                OutObject.JsonDataTable = ABConvert.DataTableToJSon(rsMain.Tables[0]);

                // The filled OutObject still carries its preset InternalError code at this point.
                // AbGeneralFunction.ReturnOK builds the successful response from it.
                return AbGeneralFunction.ReturnOK(OutObject);
            }
            catch (Exception Ex)
            {
                // Logs the exception together with the method found by reflection and the message,
                // before the response is built.
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message, "");
                // The client receives InternalError with a message made of the method name, a
                // newline and the exception text.
                return new ABServiceRetObject(APIReturnCode.InternalError, "API: ABCRM_ManageLead" + Environment.NewLine + Ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns the short list for the lead master list, keyed by new_id.
        /// </summary>
        public ABServiceRetObject ABCRM_ShortList_Lead(string new_id)
        {
            // Only null is rejected here, so an empty or blank new_id still reaches GetShortList.
            if (new_id == null)
            { return new ABServiceRetObject(APIReturnCode.InvalidInputParams, "Invalid Input : new_id"); }

            return FABDataService.GetShortList(null, AbMasterListType.ABCRM_LIST_Lead, new_id);
        }
        #endregion

        #region Task

        /// <summary>
        /// Saves or updates one task under the ABCRM_TR_Task menu entry. Validation and storage
        /// happen in FABCRMService. This method only supplies the authenticated context and turns
        /// exceptions into InternalError results.
        /// </summary>
        public ABServiceRetObject ABCRM_SaveUpdate_Task(bool is_new_mode, ABCRMTask info)
        {
            ABServiceRetObject OutObject = new ABServiceRetObject(APIReturnCode.InternalError, "Error");
            try
            {
                // Authenticate and get context - Start
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(OutObject, false, "");
                if (extended_data == null)
                {
                    return OutObject; // Authentication failed.
                }
                // Authenticate and get context - End

                return FABCRMService.ABCRM_SaveUpdate_Task(extended_data, AbMenuMaster.ABCRM_TR_Task, is_new_mode, info);
            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.InternalError, "API: ABCRM_SaveUpdate_Task" + Environment.NewLine + Ex.Message.ToString());
            }
        }

        /// <summary>
        /// Shows one task by id. It hands off directly to FABCRMService with the task menu entry,
        /// and this method has no try block of its own.
        /// </summary>
        public ABServiceRetObject ABCRM_Display_Task(string id)
        {
            return FABCRMService.ABCRM_Display_Task(id, AbMenuMaster.ABCRM_TR_Task);
        }

        /// <summary>
        /// Deletes a task through the shared document delete in FABDataService. The remark is
        /// passed along unchanged, and the menu entry picks which kind of document is removed.
        /// </summary>
        public ABServiceRetObject ABCRM_Delete_Task(string id, string remark)
        {
            return FABDataService.Delete_Document(AbMenuMaster.ABCRM_TR_Task, id, remark);
        }

        /// <summary>
        /// Same flow as the lead list, but for tasks. Dates are widened to whole days. Callers who
        /// are not admins are limited to tasks with a collaborator contact that has their phone.
        /// The first result table is returned as JSON.
        /// </summary>
        public ABServiceRetObject ABCRM_ManageTask(ABCRMManageFilter filter)
        {
            ABServiceRetObject OutObject = new ABServiceRetObject(APIReturnCode.InternalError, "Error");
            filter.from_date = ABConvert.ToDateTime_DayStart(filter.from_date);
            filter.to_date = ABConvert.ToDateTime_DayEnd(filter.to_date);
            try
            {
                // Authenticate and get context - Start

                APIExtendedData extended_data = APIExtendedData.GetExtendedData(OutObject, false, "");
                // A failed authentication returns before the task query is built.
                if (extended_data == null)
                {
                    return OutObject; // Authentication failed.
                }
                // Authenticate and get context - End

                string sqlCommand = string.Empty;
                string appendArg = "";
                if (!FABConfigurationService.IsAdmin(extended_data))
                {
                    // Same as the lead clause except that it links on alias t. It relies on the
                    // stored task query calling its main table t.
                    appendArg = " and (select count(*) from abcrm_collaborators left outer join abcrm_mst_contact on abcrm_mst_contact.id = abcrm_collaborators.contact_id where abcrm_collaborators.vid = t.id and abcrm_mst_contact.off_phone = '" + MySql.Data.MySqlClient.MySqlHelper.EscapeString(extended_data.user_phone_no ?? "") + "') > 0 ";
                }
                // Uses the stored ABCRM_ManageTask query with the same five positional parameters
                // as the lead list, in the same order.
                DataSet rsMain = DataAccess.GetData(extended_data, DatabaseType.Online, DataAccess.GetQuerySubType.ABCRM_ManageTask, out sqlCommand, new QueryParamML[] {
                                new QueryParamML (ParamTypeML.Guid, extended_data.enterprise_id),
                                new QueryParamML (ParamTypeML.Guid, extended_data.company_id),
                                new QueryParamML (ParamTypeML.Date, filter.from_date),
                                new QueryParamML (ParamTypeML.Date, filter.to_date),
                                new QueryParamML (ParamTypeML.ReplaceInQuery, appendArg),
                            });
                // Any text left in sqlCommand is treated as an error message and returned.
                if (!string.IsNullOrWhiteSpace(sqlCommand))
                {
                    return new ABServiceRetObject(APIReturnCode.InternalError, sqlCommand);
                }
                // An empty result is a plain OK with no table attached.
                if (ABConvert.IsEmptyDataSet(rsMain))
                {
                    return new ABServiceRetObject(APIReturnCode.OK, "");
                }

                OutObject.JsonDataTable = ABConvert.DataTableToJSon(rsMain.Tables[0]);

                return AbGeneralFunction.ReturnOK(OutObject);
            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.InternalError, "API: ABCRM_ManageTask" + Environment.NewLine + Ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns the actions recorded against one task as JSON: remark, status label, stage name,
        /// closure reason name and update time. There is no ORDER BY, so the row order is whatever
        /// the database returns.
        /// </summary>
        public ABServiceRetObject ABCRM_GetTaskActionForID(string id)
        {
            ABServiceRetObject OutObject = new ABServiceRetObject(APIReturnCode.InternalError, "Error");
            try
            {
                // Authenticate and get context - Start

                APIExtendedData extended_data = APIExtendedData.GetExtendedData(OutObject, false, "");
                if (extended_data == null)
                {
                    return OutObject; // Authentication failed.
                }
                // Authenticate and get context - End

                string errorMsg = string.Empty;
                // The status column is a CASE expression built from the ABTaskStatus enum over
                // IFNULL(a.status, 0), so a null status is shown with the label for 0. Stage and
                // closure reason are outer-joined from mst_common, so actions without them still
                // appear with null names. The id is escaped and quoted, and a null id becomes an
                // empty literal.
                DataSet ds = FABDataService.GetMisc(extended_data, " select a.remark, "
                   + " " + DataAccess.GetEnumCaseQuery(typeof(ABTaskStatus), "IFNULL(a.status, 0)") + " as status, "
                   + " mst_stage.name as stage_name, mst_closure_reason.name as closure_reason_name, a.updated_at "
                   + " from abcrm_tr_action a "
                   + " left outer join mst_common mst_stage on mst_stage.id = a.stage_id "
                   + " left outer join mst_common mst_closure_reason on mst_closure_reason.id = a.closure_reason_id "
                   + " where a.task_appointment_id = '" + MySql.Data.MySqlClient.MySqlHelper.EscapeString(id ?? "") + "'"
                   + "", DatabaseType.Online, out errorMsg, true);
                // GetMisc returns its error through errorMsg. Any non-blank text ends the call
                // with InternalError.
                if (!string.IsNullOrWhiteSpace(errorMsg))
                {
                    return new ABServiceRetObject(APIReturnCode.InternalError, errorMsg);
                }
                // An empty result returns OK with an empty message and no JsonDataTable.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.OK, "");
                }

                OutObject.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);

                return AbGeneralFunction.ReturnOK(OutObject);
            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.InternalError, "API: ABCRM_GetTaskActionForID" + Environment.NewLine + Ex.Message.ToString());
            }
        }
        #endregion

        #region Appointment

        /// <summary>
        /// Saves an appointment. When a new appointment asks for more than one recurring day, it
        /// saves a run of daily copies instead.
        /// </summary>
        public ABServiceRetObject ABCRM_SaveUpdate_Appointment(bool is_new_mode, ABCRMTask info)
        {
            ABServiceRetObject OutObject = new ABServiceRetObject(APIReturnCode.InternalError, "Error");
            try
            {
                // Authenticate and get context - Start

                APIExtendedData extended_data = APIExtendedData.GetExtendedData(OutObject, false, "");
                // Authentication is checked before the recurring check, so no copy is saved for an
                // unauthenticated caller.
                if (extended_data == null)
                {
                    return OutObject; // Authentication failed.
                }
                // Authenticate and get context - End

                if ((is_new_mode) && (ABConvert.ToInt32(info.recurring_days) > 1))
                {
                    // Recurring path, taken only for new appointments whose recurring_days
                    // converts to more than 1. Updates, and counts of 0 or 1, fall through to the
                    // single save below. The parsed start and due times are the base that each
                    // pass moves forward.
                    DateTime start_datetime = ABConvert.ToDateTimeFromString(info.start_datetime);
                    DateTime due_datetime = ABConvert.ToDateTimeFromString(info.due_datetime);
                    // Makes recurring_days copies, one per day. For example, with recurring_days
                    // 3, start on day D at 09:00 and due at 10:00, the passes save D, D+1 and D+2,
                    // each from 09:00 to 10:00. The count is converted again on every pass of the
                    // loop.
                    for (int i = 1; i <= ABConvert.ToInt32(info.recurring_days); i++)
                    {
                        // Each pass overwrites the same info object with a fresh GUID and the
                        // shifted times, so every copy is sent as its own record. After the loop
                        // the caller's object holds the last copy's id and times.
                        info.id = System.Guid.NewGuid().ToString();
                        info.start_datetime = ABConvert.ToDateTimeString(start_datetime);
                        info.due_datetime = ABConvert.ToDateTimeString(due_datetime);
                        // is_new_mode is true on this path, so every call is made in new mode.
                        OutObject = FABCRMService.ABCRM_SaveUpdate_Appointment(extended_data, AbMenuMaster.ABCRM_TR_Appointment, is_new_mode, info);
                        // Stops at the first save that does not return OK and returns that result.
                        // Copies saved on earlier passes are not removed by this method.
                        if (OutObject.ReturnCode != APIReturnCode.OK)
                        {
                            return OutObject;
                        }
                        // AddDays keeps the time of day, so start and due stay the same distance
                        // apart on every copy.
                        start_datetime = start_datetime.AddDays(1);
                        due_datetime = due_datetime.AddDays(1);
                    }
                    // After all copies are saved, a new OK result with an empty message is
                    // returned, not the last save's own result.
                    return new ABServiceRetObject(APIReturnCode.OK, "");
                }

                // Single save or update. Used for edits and for new appointments whose
                // recurring_days is 1 or less or does not convert to a larger number.
                return FABCRMService.ABCRM_SaveUpdate_Appointment(extended_data, AbMenuMaster.ABCRM_TR_Appointment, is_new_mode, info);
            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.InternalError, "API: ABCRM_SaveUpdate_Appointment" + Environment.NewLine + Ex.Message.ToString());
            }
        }

        /// <summary>
        /// Shows one appointment through FABCRMService with the appointment menu entry.
        /// </summary>
        public ABServiceRetObject ABCRM_Display_Appointment(string id)
        {
            return FABCRMService.ABCRM_Display_Appointment(id, AbMenuMaster.ABCRM_TR_Appointment);
        }

        /// <summary>
        /// Deletes an appointment through the shared document delete, passing the remark along.
        /// </summary>
        public ABServiceRetObject ABCRM_Delete_Appointment(string id, string remark)
        {
            return FABDataService.Delete_Document(AbMenuMaster.ABCRM_TR_Appointment, id, remark);
        }

        /// <summary>
        /// Lists appointments like the lead and task lists. Unlike those, it rejects a null filter
        /// with InvalidInputParams before touching it. Date widening still happens before
        /// authentication.
        /// </summary>
        public ABServiceRetObject ABCRM_ManageAppointment(ABCRMManageFilter filter)
        {
            if (filter == null)
            { return new ABServiceRetObject(APIReturnCode.InvalidInputParams, "Invalid Input : filter"); }

            filter.from_date = ABConvert.ToDateTime_DayStart(filter.from_date);
            filter.to_date = ABConvert.ToDateTime_DayEnd(filter.to_date);

            ABServiceRetObject OutObject = new ABServiceRetObject(APIReturnCode.InternalError, "Error");
            try
            {
                // Authenticate and get context - Start

                APIExtendedData extended_data = APIExtendedData.GetExtendedData(OutObject, false, "");
                // With no context the preset InternalError object is returned and the filter's
                // widened dates are left in place.
                if (extended_data == null)
                {
                    return OutObject; // Authentication failed.
                }
                // Authenticate and get context - End

                string sqlCommand = string.Empty;
                string appendArg = "";
                if (!FABConfigurationService.IsAdmin(extended_data))
                {
                    // Links on alias ap, which the stored appointment query is expected to define
                    // for its main table.
                    appendArg = " and (select count(*) from abcrm_collaborators left outer join abcrm_mst_contact on abcrm_mst_contact.id = abcrm_collaborators.contact_id where abcrm_collaborators.vid = ap.id and abcrm_mst_contact.off_phone = '" + MySql.Data.MySqlClient.MySqlHelper.EscapeString(extended_data.user_phone_no ?? "") + "') > 0 ";
                }
                DataSet rsMain = DataAccess.GetData(extended_data, DatabaseType.Online, DataAccess.GetQuerySubType.ABCRM_ManageAppointment, out sqlCommand, new QueryParamML[] {
                                new QueryParamML (ParamTypeML.Guid, extended_data.enterprise_id),
                                new QueryParamML (ParamTypeML.Guid, extended_data.company_id),
                                new QueryParamML (ParamTypeML.Date, filter.from_date),
                                new QueryParamML (ParamTypeML.Date, filter.to_date),
                                new QueryParamML (ParamTypeML.ReplaceInQuery, appendArg),
                            });
                // Query errors come back through sqlCommand and are returned as InternalError.
                if (!string.IsNullOrWhiteSpace(sqlCommand))
                {
                    return new ABServiceRetObject(APIReturnCode.InternalError, sqlCommand);
                }
                if (ABConvert.IsEmptyDataSet(rsMain))
                {
                    return new ABServiceRetObject(APIReturnCode.OK, "");
                }

                OutObject.JsonDataTable = ABConvert.DataTableToJSon(rsMain.Tables[0]);

                return AbGeneralFunction.ReturnOK(OutObject);
            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.InternalError, "API: ABCRM_ManageAppointment" + Environment.NewLine + Ex.Message.ToString());
            }
        }
        #endregion

        #region CustomerCareTicket

        /// <summary>
        /// Saves or updates a customer-care ticket under the ABCRM_ABCRM_TR_CustomerCareTicket menu
        /// entry. FABCRMService does the work with the caller's context.
        /// </summary>
        public ABServiceRetObject ABCRM_SaveUpdate_CustomerCareTicket(bool is_new_mode, ABCRMCustomerCareTicket info)
        {
            ABServiceRetObject OutObject = new ABServiceRetObject(APIReturnCode.InternalError, "Error");
            try
            {
                // Authenticate and get context - Start

                APIExtendedData extended_data = APIExtendedData.GetExtendedData(OutObject, false, "");
                // Returns the preset failure object when authentication fails, before anything is
                // saved.
                if (extended_data == null)
                {
                    return OutObject; // Authentication failed.
                }
                // Authenticate and get context - End

                return FABCRMService.ABCRM_SaveUpdate_CustomerCareTicket(extended_data, AbMenuMaster.ABCRM_ABCRM_TR_CustomerCareTicket, is_new_mode, info);
            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.InternalError, "API: ABCRM_SaveUpdate_CustomerCareTicket" + Environment.NewLine + Ex.Message.ToString());
            }
        }

        public ABServiceRetObject ABCRM_Display_CustomerCareTicket(string id)
        {
            // Shows one ticket through FABCRMService with the ticket menu entry.
            return FABCRMService.ABCRM_Display_CustomerCareTicket(id, AbMenuMaster.ABCRM_ABCRM_TR_CustomerCareTicket);
        }

        public ABServiceRetObject ABCRM_Delete_CustomerCareTicket(string id, string remark)
        {
            // Deletes a ticket through the shared document delete with the ticket menu entry and
            // the given remark.
            return FABDataService.Delete_Document(AbMenuMaster.ABCRM_ABCRM_TR_CustomerCareTicket, id, remark);
        }


        /// <summary>
        /// Adds an action to a customer-care ticket. The action object goes to FABCRMService with
        /// the caller's context, and no menu entry is passed.
        /// </summary>
        public ABServiceRetObject ABCRM_AddCustomerCareTicket_Action(AbCRM_CustomerCareTicketAction info)
        {
            ABServiceRetObject OutObject = new ABServiceRetObject(APIReturnCode.InternalError, "Error");
            try
            {
                // Authenticate and get context - Start

                APIExtendedData extended_data = APIExtendedData.GetExtendedData(OutObject, false, "");
                if (extended_data == null)
                {
                    return OutObject; // Authentication failed.
                }
                // Authenticate and get context - End

                return FABCRMService.ABCRM_AddCustomerCareTicket_Action(extended_data, info);


            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.InternalError, "API: ABCRM_AddCustomerCareTicket_Action" + Environment.NewLine + Ex.Message.ToString());
            }
        }

        /// <summary>
        /// Lists tickets in the date range for the caller's enterprise and company. Visibility is
        /// handled differently from the other lists. Instead of splicing in a clause, one more
        /// string parameter is bound: an empty string for admins, the caller's phone number for
        /// everyone else. How that value filters rows is decided by the stored query.
        /// </summary>
        public ABServiceRetObject ABCRM_ManageCustomerCareTicket(ABCRMManageFilter filter)
        {
            ABServiceRetObject OutObject = new ABServiceRetObject(APIReturnCode.InternalError, "Error");
            filter.from_date = ABConvert.ToDateTime_DayStart(filter.from_date);
            filter.to_date = ABConvert.ToDateTime_DayEnd(filter.to_date);
            try
            {
                // Authenticate and get context - Start

                APIExtendedData extended_data = APIExtendedData.GetExtendedData(OutObject, false, "");
                if (extended_data == null)
                {
                    return OutObject; // Authentication failed.
                }
                // Authenticate and get context - End

                string sqlCommand = string.Empty;
                // The two date parameters carry an extra argument of 0 that the other list calls
                // leave out. The fifth parameter is bound as ParamTypeML.String, not spliced into
                // the text.
                DataSet rsMain = DataAccess.GetData(extended_data, DatabaseType.Online, DataAccess.GetQuerySubType.ABCRM_ManageCustomerCareTicket, out sqlCommand, new QueryParamML[] {
                                new QueryParamML (ParamTypeML.Guid, extended_data.enterprise_id),
                                new QueryParamML (ParamTypeML.Guid, extended_data.company_id),
                                new QueryParamML (ParamTypeML.Date, filter.from_date, 0),
                                new QueryParamML (ParamTypeML.Date, filter.to_date, 0),
                                new QueryParamML (ParamTypeML.String, FABConfigurationService.IsAdmin(extended_data) ? "" : extended_data.user_phone_no),
                });
                // A non-blank sqlCommand is the data layer's error text and is returned as
                // InternalError.
                if (!string.IsNullOrWhiteSpace(sqlCommand))
                {
                    return new ABServiceRetObject(APIReturnCode.InternalError, sqlCommand);
                }
                if (ABConvert.IsEmptyDataSet(rsMain))
                {
                    return new ABServiceRetObject(APIReturnCode.OK, "");
                }

                OutObject.JsonDataTable = ABConvert.DataTableToJSon(rsMain.Tables[0]);

                return AbGeneralFunction.ReturnOK(OutObject);
            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.InternalError, "API: ABCRM_ManageCustomerCareTicket" + Environment.NewLine + Ex.Message.ToString());
            }
        }

        /// <summary>
        /// Lists all tickets for one customer in the caller's enterprise and company. There is no
        /// date range and no admin check here. The customer id is bound as a Guid parameter, not
        /// written into the query text.
        /// </summary>
        public ABServiceRetObject ABCRM_ManageCustomerCareTicketForCustomer(string customer_id)
        {
            ABServiceRetObject OutObject = new ABServiceRetObject(APIReturnCode.InternalError, "Error");
            try
            {
                // Authenticate and get context - Start

                APIExtendedData extended_data = APIExtendedData.GetExtendedData(OutObject, false, "");
                if (extended_data == null)
                {
                    return OutObject; // Authentication failed.
                }
                // Authenticate and get context - End

                string sqlCommand = string.Empty;
                DataSet rsMain = DataAccess.GetData(extended_data, DatabaseType.Online, DataAccess.GetQuerySubType.ABCRM_ManageCustomerCareTicketForCustomer, out sqlCommand, new QueryParamML[] {
                                new QueryParamML (ParamTypeML.Guid, extended_data.enterprise_id),
                                new QueryParamML (ParamTypeML.Guid, extended_data.company_id),
                                new QueryParamML (ParamTypeML.Guid, customer_id),
                });
                // Query errors are returned as InternalError using the text from sqlCommand.
                if (!string.IsNullOrWhiteSpace(sqlCommand))
                {
                    return new ABServiceRetObject(APIReturnCode.InternalError, sqlCommand);
                }
                // A customer with no tickets gets OK with an empty message.
                if (ABConvert.IsEmptyDataSet(rsMain))
                {
                    return new ABServiceRetObject(APIReturnCode.OK, "");
                }

                OutObject.JsonDataTable = ABConvert.DataTableToJSon(rsMain.Tables[0]);

                return AbGeneralFunction.ReturnOK(OutObject);
            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.InternalError, "API: ABCRM_ManageCustomerCareTicket" + Environment.NewLine + Ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns the action trail of one ticket, each row holding a remark and a status name.
        /// Rows are sorted by update time in ascending order, so the oldest action comes first.
        /// </summary>
        public ABServiceRetObject ABCRM_GetCustomerCareTicketActionForID(string id)
        {
            ABServiceRetObject OutObject = new ABServiceRetObject(APIReturnCode.InternalError, "Error");
            try
            {
                // Authenticate and get context - Start

                APIExtendedData extended_data = APIExtendedData.GetExtendedData(OutObject, false, "");
                if (extended_data == null)
                {
                    return OutObject; // Authentication failed.
                }
                // Authenticate and get context - End

                string errorMsg = string.Empty;
                // Status names come from mst_common by outer join, so an action whose status_id
                // has no match keeps its remark with a null status name. The ticket id is escaped
                // and quoted, and null becomes an empty literal.
                DataSet ds = FABDataService.GetMisc(extended_data, " select a.remark, mst_status.name as status_name "
                   + " from abcrm_tr_customer_care_ticket_action a "
                   + " left outer join mst_common mst_status on mst_status.id = a.status_id "
                   + " where a.ticket_id = '" + MySql.Data.MySqlClient.MySqlHelper.EscapeString(id ?? "") + "' order by a.updated_at "
                   + "", DatabaseType.Online, out errorMsg, true);
                // Any error text from GetMisc ends the call with InternalError.
                if (!string.IsNullOrWhiteSpace(errorMsg))
                {
                    return new ABServiceRetObject(APIReturnCode.InternalError, errorMsg);
                }
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.OK, "");
                }

                OutObject.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);

                return AbGeneralFunction.ReturnOK(OutObject);
            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.InternalError, "API: ABCRM_GetTaskActionForID" + Environment.NewLine + Ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns every ticket of one customer with its lookup names filled in, using a query
        /// built here rather than a stored one.
        /// </summary>
        public ABServiceRetObject ABCRM_GetCustomerCareTicketForCustomer(string customer_id)
        {
            ABServiceRetObject OutObject = new ABServiceRetObject(APIReturnCode.InternalError, "Error");
            try
            {
                // Authenticate and get context - Start

                APIExtendedData extended_data = APIExtendedData.GetExtendedData(OutObject, false, "");
                if (extended_data == null)
                {
                    return OutObject; // Authentication failed.
                }
                // Authenticate and get context - End

                string errorMsg = string.Empty;
                // t.id is returned as voucher_id and t.vtype as ZoomType. Urgency becomes a label
                // through a CASE built from ABCustomerCareUrgency, with null read as 0. Customer
                // and owner names both come from abcrm_mst_contact under different aliases. Every
                // join is outer, so a missing lookup gives a null name instead of dropping the
                // ticket.
                DataSet ds = FABDataService.GetMisc(extended_data, " select t.id as voucher_id, t.vtype as ZoomType, t.vno, t.vdate, "
                   + " mst_location.name as branch_name, mst_customer.name as customer_name, mst_customer.off_phone, mst_customer.off_email, "
                   + " t.subject, t.description, " + DataAccess.GetEnumCaseQuery(typeof(ABCustomerCareUrgency), "IFNULL(t.urgency,0)") + " as urgency, "
                   + " mst_category.name as category_name, mst_sub_category.name as sub_category_name, mst_item_group.name as product_group_name, "
                   + " mst_owner.name as owner_name, "
                   + " mst_status.name as status_name "
                   + " from abcrm_tr_customer_care_ticket t "
                   + " LEFT OUTER JOIN mst_location on mst_location.id = t.branch_id "
                   + " LEFT OUTER JOIN abcrm_mst_contact mst_customer on mst_customer.id = t.customer_id "
                   + " LEFT OUTER JOIN mst_common mst_category on mst_category.id = t.category_id "
                   + " LEFT OUTER JOIN mst_common mst_sub_category on mst_sub_category.id = t.sub_category_id "
                   + " LEFT OUTER JOIN mst_common mst_status on mst_status.id = t.status_id "
                   + " LEFT OUTER JOIN mst_item_group on mst_item_group.id = t.product_group_id "
                   + " LEFT OUTER JOIN abcrm_mst_contact mst_owner on mst_owner.id = t.owner_id "
                   + " where t.customer_id = '" + MySql.Data.MySqlClient.MySqlHelper.EscapeString(customer_id ?? "") + "'"

                   + "", DatabaseType.Online, out errorMsg, true);
                if (!string.IsNullOrWhiteSpace(errorMsg))
                {
                    return new ABServiceRetObject(APIReturnCode.InternalError, errorMsg);
                }
                // No tickets for the customer is reported as OK with no table.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.OK, "");
                }

                OutObject.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);

                return AbGeneralFunction.ReturnOK(OutObject);
            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.InternalError, "API: ABCRM_GetCustomerCareTicketForCustomer" + Environment.NewLine + Ex.Message.ToString());
            }
        }

        #endregion

        #region Communication
        /// <summary>
        /// Records a communication through FABCRMService with the caller's context.
        /// </summary>
        public ABServiceRetObject ABCRM_Add_Communication(AbCRM_Communication info)
        {
            ABServiceRetObject OutObject = new ABServiceRetObject(APIReturnCode.InternalError, "Error");
            try
            {
                // Authenticate and get context - Start

                APIExtendedData extended_data = APIExtendedData.GetExtendedData(OutObject, false, "");
                if (extended_data == null)
                {
                    return OutObject; // Authentication failed.
                }
                // Authenticate and get context - End

                return FABCRMService.ABCRM_Add_Communication(extended_data, info);


            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.InternalError, "API: ABCRM_Add_Communication" + Environment.NewLine + Ex.Message.ToString());
            }
        }
        /// <summary>
        /// Asks FABEnterpriseService to start a click-to-call between two numbers. The caller must
        /// authenticate, but the extended data is not passed on. Only the two numbers and the
        /// callback address reach the service.
        /// </summary>
        public ABServiceRetObject ABCRM_IVR_ClickToCall(string from_phone_no, string to_phone_no, string callback_url)
        {
            ABServiceRetObject OutObject = new ABServiceRetObject(APIReturnCode.InternalError, "Error");
            try
            {
                // Authenticate and get context - Start

                APIExtendedData extended_data = APIExtendedData.GetExtendedData(OutObject, false, "");
                if (extended_data == null)
                {
                    return OutObject; // Authentication failed.
                }
                // Authenticate and get context - End

                return FABEnterpriseService.ABCRM_IVR_ClickToCall(from_phone_no, to_phone_no, callback_url);


            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.InternalError, "API: ABCRM_IVR_ClickToCall" + Environment.NewLine + Ex.Message.ToString());
            }
        }
        /// <summary>
        /// Builds a combined history for one contact or lead id. Communications go into
        /// JsonDataTable, tasks into JsonDataTableExtn and appointments into JsonDataTableExtn2.
        /// The three queries run in that order on the same OutObject.
        /// </summary>
        public ABServiceRetObject ABCRM_GetCommunicationForID(string id)
        {
            ABServiceRetObject OutObject = new ABServiceRetObject(APIReturnCode.InternalError, "Error");
            try
            {

                // Same authentication step as the other methods. A null context returns the preset
                // failure object.
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(OutObject, false, "");
                if (extended_data == null)
                {
                    return OutObject; // Authentication failed.
                }
                // Authenticate and get context - End

                string errorMsg = string.Empty;
                DataSet ds;
                // contact_lead_id may hold a contact id or a lead id, so both tables are joined,
                // and the name falls back to the lead's vno when no contact matches. Four enum
                // columns become labels through CASE expressions, each reading null as 0.
                ds = FABDataService.GetMisc(extended_data, " select c.id as voucher_id, c.updated_at, "
               + " (case when abcrm_mst_contact.id is not null then abcrm_mst_contact.name else abcrm_tr_lead.vno end) as contact_lead_name, "
               + " " + DataAccess.GetEnumCaseQuery(typeof(ABCRMCommunicationSourceType), "IFNULL(c.source_type,0)") + " as source_type, "
               + " " + DataAccess.GetEnumCaseQuery(typeof(ABCommunicationMode), "IFNULL(c.mode,0)") + " as mode, "
               + " " + DataAccess.GetEnumCaseQuery(typeof(ABCRMCommunicationStatus), "IFNULL(c.status,0)") + " as status, "
               + " " + DataAccess.GetEnumCaseQuery(typeof(ABAccountsCommunicationNotContactableReason), "IFNULL(c.not_connected_raeson,0)") + " as not_connected_raeson, "
               + " c.remark, mst_closure_reason.name as closure_reason_name, mst_stage.name as stage_name "
               + " from abcrm_tr_communication c "
               + " LEFT OUTER JOIN abcrm_mst_contact on abcrm_mst_contact.id = c.contact_lead_id "
               + " LEFT OUTER JOIN abcrm_tr_lead on abcrm_tr_lead.id = c.contact_lead_id "
               + " LEFT OUTER JOIN mst_common mst_closure_reason on mst_closure_reason.id = c.closure_reason_id "
               + " LEFT OUTER JOIN mst_common mst_stage on mst_stage.id = c.stage_id "
               + " where c.contact_lead_id = '" + MySql.Data.MySqlClient.MySqlHelper.EscapeString(id ?? "") + "' "
               + "", DatabaseType.Online, out errorMsg, true);
                // An error in any of the three queries returns at once, and tables already filled
                // are discarded with OutObject.
                if (!string.IsNullOrWhiteSpace(errorMsg))
                {
                    return new ABServiceRetObject(APIReturnCode.InternalError, errorMsg);
                }
                // An empty result leaves JsonDataTable unset and the method goes on. This differs
                // from the single-query methods, which return early when there are no rows.
                if (!ABConvert.IsEmptyDataSet(ds))
                {
                    OutObject.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                }

                // Tasks
                ds = FABDataService.GetMisc(extended_data, " select t.id as voucher_id, t.updated_at, t.vtype as ZoomType, t.vno, t.vdate, "
                   + " mst_location.name as branch_name, t.title, t.description, mst_task_type.name as task_type_name, "
                   + " t.start_datetime, t.due_datetime, " + DataAccess.GetEnumCaseQuery(typeof(ABTaskPriority), "IFNULL(t.priority,0)") + " as priority, mst_owner.name as owner_name, "
                   + " (case when abcrm_mst_contact.id is not null then abcrm_mst_contact.name else abcrm_tr_lead.vno end) as related_to_name, "
                   + " " + DataAccess.GetEnumCaseQuery(typeof(ABCRMRelatedToType), "IFNULL(t.related_to_type,0)") + " as related_to_type, "
                   + " " + DataAccess.GetEnumCaseQuery(typeof(ABTaskStatus), "IFNULL(t.status,0)") + " as status "
                   + " from abcrm_tr_task t "
                   + " LEFT OUTER JOIN mst_location on mst_location.id = t.branch_id "
                   + " LEFT OUTER JOIN mst_common mst_task_type on mst_task_type.id = t.task_type_id "
                   + " LEFT OUTER JOIN abcrm_mst_contact mst_owner on mst_owner.id = t.owner_id "
                   + " LEFT OUTER JOIN abcrm_mst_contact on abcrm_mst_contact.id = t.related_to_id "
                   + " LEFT OUTER JOIN abcrm_tr_lead on abcrm_tr_lead.id = t.related_to_id "
                   + " where t.related_to_id = '" + MySql.Data.MySqlClient.MySqlHelper.EscapeString(id ?? "") + "' "

                   + "", DatabaseType.Online, out errorMsg, true);
                // Task query errors end the call even when communications were found.
                if (!string.IsNullOrWhiteSpace(errorMsg))
                {
                    return new ABServiceRetObject(APIReturnCode.InternalError, errorMsg);
                }
                // related_to_id, like contact_lead_id above, is matched against both contacts and
                // leads to get the display name.
                if (!ABConvert.IsEmptyDataSet(ds))
                {
                    OutObject.JsonDataTableExtn = ABConvert.DataTableToJSon(ds.Tables[0]);
                }

                // Appointments
                ds = FABDataService.GetMisc(extended_data, " select ap.id as voucher_id, ap.updated_at, ap.vtype as ZoomType, ap.vno, ap.vdate, "
                   + " mst_location.name as branch_name, ap.title, ap.description, mst_task_type.name as task_type_name, "
                   + " ap.start_datetime, ap.due_datetime, " + DataAccess.GetEnumCaseQuery(typeof(ABTaskPriority), "IFNULL(ap.priority,0)") + " as priority, mst_owner.name as owner_name, "
                   + " (case when abcrm_mst_contact.id is not null then abcrm_mst_contact.name else abcrm_tr_lead.vno end) as related_to_name, "
                   + " " + DataAccess.GetEnumCaseQuery(typeof(ABCRMRelatedToType), "IFNULL(ap.related_to_type,0)") + " as related_to_type, "
                   + " " + DataAccess.GetEnumCaseQuery(typeof(ABTaskStatus), "IFNULL(ap.status,0)") + " as status "
                   + " from abcrm_tr_appointment ap "
                   + " LEFT OUTER JOIN mst_location on mst_location.id = ap.branch_id "
                   + " LEFT OUTER JOIN mst_common mst_task_type on mst_task_type.id = ap.task_type_id "
                   + " LEFT OUTER JOIN abcrm_mst_contact mst_owner on mst_owner.id = ap.owner_id "
                   + " LEFT OUTER JOIN abcrm_mst_contact on abcrm_mst_contact.id = ap.related_to_id "
                   + " LEFT OUTER JOIN abcrm_tr_lead on abcrm_tr_lead.id = ap.related_to_id "
                   + " where ap.related_to_id = '" + MySql.Data.MySqlClient.MySqlHelper.EscapeString(id ?? "") + "' "

                   + "", DatabaseType.Online, out errorMsg, true);
                // Appointment query errors also end the call and drop the two earlier tables.
                if (!string.IsNullOrWhiteSpace(errorMsg))
                {
                    return new ABServiceRetObject(APIReturnCode.InternalError, errorMsg);
                }
                // Appointments are stored in the third JSON field only when at least one row came
                // back.
                if (!ABConvert.IsEmptyDataSet(ds))
                {
                    OutObject.JsonDataTableExtn2 = ABConvert.DataTableToJSon(ds.Tables[0]);
                }
                // Reaches ReturnOK even when all three results are empty, so the response is OK
                // with none of the table fields set.
                return AbGeneralFunction.ReturnOK(OutObject);
            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodBase.GetCurrentMethod(), Ex, Ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.InternalError, "API: ABCRM_GetCommunicationForID" + Environment.NewLine + Ex.Message.ToString());
            }
        }

        #endregion
    }
}
