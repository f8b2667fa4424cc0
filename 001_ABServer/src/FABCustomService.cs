/*
 * Saves and displays records for a chain of cashew production stages: planning, boiling, cutting,
 * humidity borma, peeling and nano grading. It also holds an email verification routine. Each save
 * validates the header through FABDataService.DataValidationTransaction, which can rewrite mode,
 * location, approval status and voucher number by ref, then queues one positional parameter list
 * that FABDataService.SaveTransactionList commits. From cutting onward, a save first reads its
 * parent row from the previous stage's table so the grn_detail_id, and later the lot id, carry
 * forward. Each display checks permission, loads one row by enterprise, company and id, flags
 * read-only status and returns JSON.
 */
using ABGeneral;
using Integration;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace ABServer
{
    /// <summary>
    /// Static helpers with no fields, so no state passes between calls. Save methods receive the
    /// request context as apiData, while display methods fetch it themselves from GetExtendedData.
    /// </summary>
    internal static class FABCustomService
    {
        /// <summary>
        /// Returns void, so the caller gets no status back. Any database command is added to the
        /// caller's lstSetData and only runs if the caller commits that list.
        /// </summary>
        internal static void SendSubscriptionEmailForVerification(APIExtendedData apiData, string userID, string emailID, List<SetDataInfo> lstSetData)
        {
            // A userID that is not a GUID, or an email that is null, empty or only whitespace,
            // ends the call silently and leaves lstSetData untouched.
            if (!AbValidateData.IsValidGUID(userID) || string.IsNullOrWhiteSpace(emailID))
            {
                return;
            }
            // A fresh GUID is made on every call, so two calls for the same user never produce the
            // same key.
            string key = ABConvert.NewGuid();
            string message = "Please click on the link to verify your email adress. Link expires in " + 24.ToString() + " hours. ";
            var retObj = new ABServiceRetObject(APIReturnCode.InternalError, "Error");
            int mailSentCount = 0;
            if (mailSentCount == 0)
            {
                return;
            }
            lstSetData.Add(new SetDataInfo(DatabaseType.Online,
                DataAccess.SetQuerySubType.MstAddNewLink, new[]{
                    new QueryParamML(ParamTypeML.Guid, key),
                    new QueryParamML(ParamTypeML.Guid, userID),
                    new QueryParamML(ParamTypeML.Guid, userID),
                    new QueryParamML(ParamTypeML.Int, ABLinkType.USER_ACTIVATE),
                    new QueryParamML(ParamTypeML.String, ""),
                    new QueryParamML(ParamTypeML.Date, DateTime.Now),
                    new QueryParamML(ParamTypeML.Date, DateTime.Now),
                    new QueryParamML(ParamTypeML.Int, 1),
                    new QueryParamML(ParamTypeML.Date, DateTime.Now),
                }));
        }

        #region Cashew

        /// <summary>
        /// Saves a planning record in three steps: reject null input, run the shared header
        /// validation, then queue one SaveEtCashewProductionPlanning command and commit it. Unlike
        /// the cutting and later stages, planning does no parent lookup, so parent_detail_id is
        /// stored exactly as the client sent it.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_CashewProductionPlanning(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, ABICashewProductionPlanning info)
        {
            // Null info is refused here because the validation call below dereferences info.vdate,
            // info.location and info.voucher_number right away.
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.InputParameterValueInvalid, "Invalid Input : bom_production");
            }
            // Commands collect here and run only when SaveTransactionList is called.
            // DataValidationTransaction receives the same list and may add entries of its own
            // before the stage row is appended, so all of them go to one commit.
            var lstSetData = new List<SetDataInfo>();

            // Starts at NONE and is set by validation through ref. The value it ends with is
            // written into the row and also passed to SaveTransactionList, so both always agree.
            var approval_status = AbApprovalStatus.NONE;
            // Production stages carry no payment, so a fixed placeholder is used. The same
            // variable is passed once by value and once by ref, so validation may change it, but
            // nothing below reads it again.
            string payment_mode = "NotApplicable";
            // No invoice amount applies to a production stage, so validation is given zero.
            double net_invoice_value = 0;
            // info.location.id and info.voucher_number are passed by ref, so validation can
            // replace them; the save parameters below read them afterwards and therefore store the
            // validated values. is_new_mode is also ref and may be changed before
            // SaveTransactionList receives it.
            ABServiceRetObject retObj = FABDataService.DataValidationTransaction(apiData, VType, ref is_new_mode, info, info.vdate,
                        info.id, net_invoice_value, ref info.location.id, "", payment_mode,
                        "", "", "", ref payment_mode, info.narration, info.common_property,
                        ref approval_status, ref info.voucher_number, null, lstSetData, false, "", "");
            // A failed validation returns its own result object unchanged. The local command list,
            // including anything validation queued, is dropped, so nothing is written.
            if (retObj.ReturnCode != APIReturnCode.OK)
            {
                return retObj;
            }
            // Each parameter has only a type and a value, so its position in this array is what
            // ties it to the SaveEtCashewProductionPlanning query; adding or moving one needs the
            // same change there. DateTime.Now is the server's local time at save. VType and
            // approval_status go through GetHashCode as Int parameters, and location and voucher
            // fields hold the values validation left.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online,
                               DataAccess.SetQuerySubType.SaveEtCashewProductionPlanning, new[]{
                    new QueryParamML(ParamTypeML.Guid, info.id),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, info.location.id),
                    new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                    new QueryParamML(ParamTypeML.String, info.voucher_number.prefix),
                    new QueryParamML(ParamTypeML.Int, info.voucher_number.num),
                    new QueryParamML(ParamTypeML.String, info.voucher_number.suffix),
                    new QueryParamML(ParamTypeML.String, info.voucher_number.vno),
                    new QueryParamML(ParamTypeML.Date, info.vdate),
                    new QueryParamML(ParamTypeML.Guid, info.parent_detail_id),
                    new QueryParamML(ParamTypeML.Decimal, info.planned_qty),
                    new QueryParamML(ParamTypeML.Decimal, info.project_out_turn_cutting),
                    new QueryParamML(ParamTypeML.Int, info.cutting_section_pcs),
                    new QueryParamML(ParamTypeML.Int, info.peeling_section_pcs),
                    new QueryParamML(ParamTypeML.Decimal, info.husk_percentage),
                    new QueryParamML(ParamTypeML.Decimal, info.shortage),
                    new QueryParamML(ParamTypeML.Decimal, info.whites_percentage),
                    new QueryParamML(ParamTypeML.Decimal, info.project_out_turn_final),
                    new QueryParamML(ParamTypeML.Int, approval_status.GetHashCode()),
                    new QueryParamML(ParamTypeML.String, info.narration),
                    new QueryParamML(ParamTypeML.Guid, info.item_id),
                }));
            // Commits the queued list in one call, passing the mode and approval status as
            // validation left them, and returns that call's result unchanged.
            return FABDataService.SaveTransactionList(apiData, VType, is_new_mode, info.id, approval_status, lstSetData);
        }

        /// <summary>
        /// Loads one planning record and returns it serialized in the result's JsonDataTable. The
        /// call context comes from APIExtendedData.GetExtendedData rather than a parameter. A
        /// record the user may see but not change is still returned, marked through
        /// readonly_reason.
        /// </summary>
        internal static ABServiceRetObject Display_CashewProductionPlanning(string id, AbMenuMaster vtype)
        {
            // This placeholder result is handed to GetExtendedData. If no context is found, this
            // same object is returned as it stands after that call.
            var retObj = new ABServiceRetObject(APIReturnCode.InternalError, "Error");
            // Only null is refused before the try. An empty or malformed id is not checked here
            // and goes on to the query as given.
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InputParameterValueInvalid, "Invalid Input : id");
            }
            // Created before the try and filled field by field from the result row. Any member not
            // mapped below keeps the default from its class.
            var table = new ABICashewProductionPlanning();
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(retObj);
                // No context means no enterprise or company to scope the query, so the call ends
                // here.
                if (apiData == null)
                {
                    return retObj;
                }
                // retObj is replaced by the permission result. On success, this same object later
                // receives the JSON and goes to ReturnOK, so the Error placeholder is no longer
                // used.
                retObj = FABConfigurationService.CheckForUserPermission(apiData, vtype, AbDocumentRightBasedAction.NONE);
                if (retObj.ReturnCode != APIReturnCode.OK)
                {
                    return retObj;
                }
                string msg = string.Empty;
                // The query gets the enterprise and company ids from the context along with the
                // requested id, as three Guid parameters in that order.
                DataSet dsGetData = DataAccess.GetData(apiData, DatabaseType.Online,
                    DataAccess.GetQuerySubType.Display_CashewProductionPlanning,
                    out msg,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, id)
                    );
                // A non-blank msg from the data layer is returned as an internal error before the
                // dataset is inspected, so a failed query is reported as an error, not as a
                // missing record.
                if (!string.IsNullOrWhiteSpace(msg))
                {
                    return new ABServiceRetObject(APIReturnCode.InternalError, msg);
                }
                // An empty result is reported as RecordNotFound, which is kept apart from
                // InternalError so callers can tell the two cases apart.
                if (ABConvert.IsEmptyDataSet(dsGetData))
                {
                    return new ABServiceRetObject(APIReturnCode.RecordNotFound, "No Record Found");
                }
                // Only the first row is read; any further rows are ignored.
                DataRow datarow = dsGetData.Tables[0].Rows[0];
                table.id = ABConvert.ToString(datarow["id"]);
                // Location id and name are set together from the branch_id and branch_name
                // columns. The id set here is later used for the rights check.
                table.location.SetValue(datarow["branch_id"], datarow["branch_name"]);
                table.parent_detail_id = ABConvert.ToString(datarow["parent_detail_id"]);
                table.item_id = ABConvert.ToString(datarow["item_id"]);
                // The shared helper fills the voucher prefix, number, suffix and vno from the same
                // row.
                FABDataService.DisplayVoucherNumber(table.voucher_number, datarow);
                // vdate is kept as a string on the object and parsed back to a date for the rights
                // check below.
                table.vdate = ABConvert.ToDateTimeString(datarow["vdate"]);
                // The narration shown to the client comes from the remark column, the same value
                // the save writes from info.narration.
                table.narration = ABConvert.ToString(datarow["remark"]);
                table.planned_qty = ABConvert.ToDouble(datarow["planned_qty"]);
                table.project_out_turn_cutting = ABConvert.ToDouble(datarow["project_out_turn_cutting"]);
                table.cutting_section_pcs = ABConvert.ToInt32(datarow["cutting_section_pcs"]);
                table.peeling_section_pcs = ABConvert.ToInt32(datarow["peeling_section_pcs"]);
                table.husk_percentage = ABConvert.ToDouble(datarow["husk_percentage"]);
                table.shortage = ABConvert.ToDouble(datarow["shortage"]);
                table.whites_percentage = ABConvert.ToDouble(datarow["whites_percentage"]);
                table.project_out_turn_final = ABConvert.ToDouble(datarow["project_out_turn_final"]);
                // Common properties are built from the same row and the permission result, with a
                // zero invoice value to match what the save passes.
                table.common_property = FABDataService.Display_CommonProperty(apiData, retObj, vtype, table.id, net_invoice_value: 0, sqlDataRow: datarow);
                // Checks whether this user may change this record, given its date, id and
                // location.
                ABServiceRetObject check_readonly_reason = FABDataService.CheckForTransactionRights(apiData, vtype, false, ABConvert.ToDateTimeFromString(table.vdate, ""), table.id,
                    net_invoice_value: 0, table.location.id);
                // A refusal does not fail the call. The record is still returned, with the refusal
                // message put into readonly_reason so the client can show it read-only.
                if (check_readonly_reason.ReturnCode != APIReturnCode.OK)
                {
                    table.common_property.readonly_reason = check_readonly_reason.Message;
                }
                // The filled object is serialized onto the permission result, and ReturnOK returns
                // it.
                retObj.JsonDataTable = ABConvert.ClassToJson(table);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                // Any exception inside the try is logged and turned into an InternalError. Its
                // text is the method name, a newline, then the exception message.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.InternalError, "API: Display_CashewProductionPlanning" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Saves a boiling record with the same validate, queue and commit flow as planning, and
        /// again with no parent lookup. The row adds lot and output quantities, the open RCN
        /// percentage and the boiler id.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_CashewProductionBoiling(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, ABICashewProductionBoiling info)
        {
            // Null info is refused before validation reads its members.
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.InputParameterValueInvalid, "Invalid Input : info");
            }
            var lstSetData = new List<SetDataInfo>();

            // NONE until validation sets it by ref. The value it ends with is both stored in the
            // row and passed to SaveTransactionList.
            var approval_status = AbApprovalStatus.NONE;
            string payment_mode = "NotApplicable";
            double net_invoice_value = 0;
            // Same validation as planning. info.location.id, info.voucher_number, is_new_mode and
            // approval_status may all change here, and the code below uses what validation leaves.
            ABServiceRetObject retObj = FABDataService.DataValidationTransaction(apiData, VType, ref is_new_mode, info, info.vdate,
                        info.id, net_invoice_value, ref info.location.id, "", payment_mode,
                        "", "", "", ref payment_mode, info.narration, info.common_property,
                        ref approval_status, ref info.voucher_number, null, lstSetData, false, "", "");
            // On failure the validation result is returned and the queued commands are discarded.
            if (retObj.ReturnCode != APIReturnCode.OK)
            {
                return retObj;
            }
            // The order must match the SaveEtCashewProductionBoiling query, because the parameters
            // carry no names. open_rcn_per is sent as an Int parameter. info.boiler.id comes last,
            // after the item id.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online,
                               DataAccess.SetQuerySubType.SaveEtCashewProductionBoiling, new[]{
                    new QueryParamML(ParamTypeML.Guid, info.id),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, info.location.id),
                    new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                    new QueryParamML(ParamTypeML.String, info.voucher_number.prefix),
                    new QueryParamML(ParamTypeML.Int, info.voucher_number.num),
                    new QueryParamML(ParamTypeML.String, info.voucher_number.suffix),
                    new QueryParamML(ParamTypeML.String, info.voucher_number.vno),
                    new QueryParamML(ParamTypeML.Date, info.vdate),
                    new QueryParamML(ParamTypeML.Guid, info.parent_detail_id),
                    new QueryParamML(ParamTypeML.Decimal, info.lot_qty),
                    new QueryParamML(ParamTypeML.Decimal, info.output_qty),
                    new QueryParamML(ParamTypeML.Int, info.open_rcn_per),
                    new QueryParamML(ParamTypeML.Int, approval_status.GetHashCode()),
                    new QueryParamML(ParamTypeML.String, info.narration),
                    new QueryParamML(ParamTypeML.Guid, info.item_id),
                    new QueryParamML(ParamTypeML.Guid, info.boiler.id),
                }));
            // The boiling row and anything validation queued are committed together, and the save
            // result is returned as is.
            return FABDataService.SaveTransactionList(apiData, VType, is_new_mode, info.id, approval_status, lstSetData);
        }

        /// <summary>
        /// Saves a cutting record whose parent is a boiling record. After validation, it reads that
        /// boiling row and stores the boiling row's own parent_detail_id as this row's
        /// grn_detail_id, so the original receipt detail travels with the lot.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_CashewProductionCutting(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, ABICashewProductionCutting info)
        {
            // Null info is refused before any member is read.
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.InputParameterValueInvalid, "Invalid Input : info");
            }
            var lstSetData = new List<SetDataInfo>();

            var approval_status = AbApprovalStatus.NONE;
            string payment_mode = "NotApplicable";
            double net_invoice_value = 0;
            // Header validation as in the other saves. Because the location and voucher number are
            // passed by ref, the values written below are the validated ones.
            ABServiceRetObject retObj = FABDataService.DataValidationTransaction(apiData, VType, ref is_new_mode, info, info.vdate,
                        info.id, net_invoice_value, ref info.location.id, "", payment_mode,
                        "", "", "", ref payment_mode, info.narration, info.common_property,
                        ref approval_status, ref info.voucher_number, null, lstSetData, false, "", "");
            // A validation failure returns at once; the lookup below never runs.
            if (retObj.ReturnCode != APIReturnCode.OK)
            {
                return retObj;
            }

            // parent_detail_id must be a GUID before it is put into the SQL text below. Any other
            // value returns InternalError with the offending id in the message, and no lookup is
            // made.
            if (!AbValidateData.IsValidGUID(info.parent_detail_id))
            {
                return new ABServiceRetObject(APIReturnCode.InternalError, "Invalid input: info.parent_detail_id " + info.parent_detail_id);
            }
            // Receives the data-layer message from GetMisc, but it is not read afterwards; only
            // the dataset check below decides whether to go on.
            string msg = "";
            // Reads the boiling row whose id equals parent_detail_id within the caller's
            // enterprise and company, and aliases its parent_detail_id as grn_detail_id. The three
            // ids are written straight into the SQL text.
            DataSet dsGetGrnID = FABDataService.GetMisc(apiData, "select parent_detail_id as grn_detail_id " +
                " from pbp_rcn_tr_prod_boil " +
                " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' and id = '" + info.parent_detail_id + "'"
                , DatabaseType.Online, out msg, true);
            // When IsNotValidDataSet rejects the lookup, the save stops with the same message as
            // for a malformed id, and nothing is written.
            if (AbValidateData.IsNotValidDataSet(dsGetGrnID))
            {
                return new ABServiceRetObject(APIReturnCode.InternalError, "Invalid input: info.parent_detail_id " + info.parent_detail_id);
            }
            // Only the first row of the lookup is used; its grn_detail_id feeds the save below.
            DataRow dtGetGrnID = dsGetGrnID.Tables[0].Rows[0];

            // Example: boiling row B has parent_detail_id G. A cutting save with parent_detail_id
            // B stores B as parent and G as grn_detail_id. Parameter order must match the
            // SaveEtCashewProductionCutting query, with grn_detail_id, ladies2 and boiler id at
            // the end.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online,
                               DataAccess.SetQuerySubType.SaveEtCashewProductionCutting, new[]{
                    new QueryParamML(ParamTypeML.Guid, info.id),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, info.location.id),
                    new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                    new QueryParamML(ParamTypeML.String, info.voucher_number.prefix),
                    new QueryParamML(ParamTypeML.Int, info.voucher_number.num),
                    new QueryParamML(ParamTypeML.String, info.voucher_number.suffix),
                    new QueryParamML(ParamTypeML.String, info.voucher_number.vno),
                    new QueryParamML(ParamTypeML.Date, info.vdate),
                    new QueryParamML(ParamTypeML.Guid, info.parent_detail_id),
                    new QueryParamML(ParamTypeML.Decimal, info.issue_qty),
                    new QueryParamML(ParamTypeML.Decimal, info.opening_uncut),
                    new QueryParamML(ParamTypeML.Decimal, info.opening_unscoop),
                    new QueryParamML(ParamTypeML.Decimal, info.whole),
                    new QueryParamML(ParamTypeML.Decimal, info.split),
                    new QueryParamML(ParamTypeML.Decimal, info.uncut),
                    new QueryParamML(ParamTypeML.Decimal, info.unscoop),
                    new QueryParamML(ParamTypeML.Decimal, info.rejection),
                    new QueryParamML(ParamTypeML.Decimal, info.total_kernal_output),
                    new QueryParamML(ParamTypeML.Decimal, info.shell),
                    new QueryParamML(ParamTypeML.Decimal, info.net_lot_qty),
                    new QueryParamML(ParamTypeML.Decimal, info.kernel_per),
                    new QueryParamML(ParamTypeML.Decimal, info.lbs),
                    new QueryParamML(ParamTypeML.Int, info.boys),
                    new QueryParamML(ParamTypeML.Int, info.ladies),
                    new QueryParamML(ParamTypeML.Int, approval_status.GetHashCode()),
                    new QueryParamML(ParamTypeML.String, info.narration),
                    new QueryParamML(ParamTypeML.Guid, info.item_id),
                    new QueryParamML(ParamTypeML.Guid, dtGetGrnID["grn_detail_id"]),
                    new QueryParamML(ParamTypeML.Int, info.ladies2),
                    new QueryParamML(ParamTypeML.Guid, info.boiler.id),
                }));
            // Commits the cutting row with anything validation queued, returning the save result.
            return FABDataService.SaveTransactionList(apiData, VType, is_new_mode, info.id, approval_status, lstSetData);
        }

        /// <summary>
        /// Saves a humidity borma record whose parent is a cutting record. It copies that cutting
        /// row's grn_detail_id, and also its parent_detail_id as lot_id, so the lot is the boiling
        /// record the cutting came from.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_CashewProductionHumidityBorma(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, ABICashewProductionHumidityBorma info)
        {
            // Null info is refused before its fields are used.
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.InputParameterValueInvalid, "Invalid Input : info");
            }
            var lstSetData = new List<SetDataInfo>();

            var approval_status = AbApprovalStatus.NONE;
            string payment_mode = "NotApplicable";
            double net_invoice_value = 0;
            // Header validation as in the other stages. It may replace the location id, voucher
            // number, mode and approval status before they are stored.
            ABServiceRetObject retObj = FABDataService.DataValidationTransaction(apiData, VType, ref is_new_mode, info, info.vdate,
                        info.id, net_invoice_value, ref info.location.id, "", payment_mode,
                        "", "", "", ref payment_mode, info.narration, info.common_property,
                        ref approval_status, ref info.voucher_number, null, lstSetData, false, "", "");
            // A failed validation returns its result and nothing is queued for this stage.
            if (retObj.ReturnCode != APIReturnCode.OK)
            {
                return retObj;
            }

            // A non-GUID parent id is refused before it is written into the lookup text, and the
            // result code is InternalError.
            if (!AbValidateData.IsValidGUID(info.parent_detail_id))
            {
                return new ABServiceRetObject(APIReturnCode.InternalError, "Invalid input: info.parent_detail_id " + info.parent_detail_id);
            }
            // The out message from GetMisc lands here but is never examined.
            string msg = "";
            // Looks up the cutting row named by parent_detail_id in the caller's enterprise and
            // company. It returns that row's grn_detail_id and its parent_detail_id renamed
            // lot_id.
            DataSet dsGetGrnID = FABDataService.GetMisc(apiData, "select grn_detail_id, parent_detail_id as lot_id" +
                " from pbp_rcn_tr_prod_cutting " +
                " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' and id = '" + info.parent_detail_id + "'"
                , DatabaseType.Online, out msg, true);
            // If the lookup result is rejected, the save returns with the parent id in the message
            // and writes nothing.
            if (AbValidateData.IsNotValidDataSet(dsGetGrnID))
            {
                return new ABServiceRetObject(APIReturnCode.InternalError, "Invalid input: info.parent_detail_id " + info.parent_detail_id);
            }
            // Only the first row is used; both of its columns go into the parameters below.
            DataRow dtGetGrnID = dsGetGrnID.Tables[0].Rows[0];

            // Example: boiling B (parent G), then cutting C (grn G, parent B), then humidity with
            // parent C stores grn_detail_id G and lot_id B. lot_id is the final parameter, after
            // narration, and the order must match the SaveEtCashewProductionHumidityBorma query.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online,
                               DataAccess.SetQuerySubType.SaveEtCashewProductionHumidityBorma, new[]{
                    new QueryParamML(ParamTypeML.Guid, info.id),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, info.location.id),
                    new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                    new QueryParamML(ParamTypeML.String, info.voucher_number.prefix),
                    new QueryParamML(ParamTypeML.Int, info.voucher_number.num),
                    new QueryParamML(ParamTypeML.String, info.voucher_number.suffix),
                    new QueryParamML(ParamTypeML.String, info.voucher_number.vno),
                    new QueryParamML(ParamTypeML.Date, info.vdate),
                    new QueryParamML(ParamTypeML.Guid, info.parent_detail_id),
                    new QueryParamML(ParamTypeML.Guid, info.item_id),
                    new QueryParamML(ParamTypeML.Guid, dtGetGrnID["grn_detail_id"]),
                    new QueryParamML(ParamTypeML.Decimal, info.whole),
                    new QueryParamML(ParamTypeML.Decimal, info.split),
                    new QueryParamML(ParamTypeML.Decimal, info.whole_input),
                    new QueryParamML(ParamTypeML.Decimal, info.whole_output),
                    new QueryParamML(ParamTypeML.Decimal, info.whole_shortage),
                    new QueryParamML(ParamTypeML.Decimal, info.whole_shortage_per),
                    new QueryParamML(ParamTypeML.Decimal, info.split_input),
                    new QueryParamML(ParamTypeML.Decimal, info.split_output),
                    new QueryParamML(ParamTypeML.Decimal, info.split_shortage),
                    new QueryParamML(ParamTypeML.Decimal, info.split_shortage_per),
                    new QueryParamML(ParamTypeML.Int, approval_status.GetHashCode()),
                    new QueryParamML(ParamTypeML.String, info.narration),
                    new QueryParamML(ParamTypeML.Guid, dtGetGrnID["lot_id"]),
                }));
            // Commits the humidity row together with any commands validation queued.
            return FABDataService.SaveTransactionList(apiData, VType, is_new_mode, info.id, approval_status, lstSetData);
        }

        /// <summary>
        /// Saves a peeling record whose parent is a humidity record. It copies that row's
        /// grn_detail_id and lot_id unchanged, so from humidity onward every stage keeps the same
        /// receipt and lot ids as its parent.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_CashewProductionPeeling(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, ABICashewProductionPeeling info)
        {
            // Null info is refused before validation reads its members.
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.InputParameterValueInvalid, "Invalid Input : info");
            }
            var lstSetData = new List<SetDataInfo>();

            var approval_status = AbApprovalStatus.NONE;
            string payment_mode = "NotApplicable";
            double net_invoice_value = 0;
            // Header validation as in the other saves, with the location, voucher number, mode and
            // approval status updated by ref.
            ABServiceRetObject retObj = FABDataService.DataValidationTransaction(apiData, VType, ref is_new_mode, info, info.vdate,
                        info.id, net_invoice_value, ref info.location.id, "", payment_mode,
                        "", "", "", ref payment_mode, info.narration, info.common_property,
                        ref approval_status, ref info.voucher_number, null, lstSetData, false, "", "");
            // A validation failure is returned directly and the parent lookup is skipped.
            if (retObj.ReturnCode != APIReturnCode.OK)
            {
                return retObj;
            }

            // Only a GUID-shaped parent id gets into the lookup SQL. Anything else returns
            // InternalError.
            if (!AbValidateData.IsValidGUID(info.parent_detail_id))
            {
                return new ABServiceRetObject(APIReturnCode.InternalError, "Invalid input: info.parent_detail_id " + info.parent_detail_id);
            }
            string msg = "";
            // Reads grn_detail_id and lot_id from the humidity table for the parent id within the
            // caller's enterprise and company. The returned msg is not checked.
            DataSet dsGetGrnID = FABDataService.GetMisc(apiData, "select grn_detail_id, lot_id" +
                " from pbp_rcn_tr_prod_humidity " +
                " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' and id = '" + info.parent_detail_id + "'"
                , DatabaseType.Online, out msg, true);
            // If the humidity parent cannot be read, the save stops here without writing.
            if (AbValidateData.IsNotValidDataSet(dsGetGrnID))
            {
                return new ABServiceRetObject(APIReturnCode.InternalError, "Invalid input: info.parent_detail_id " + info.parent_detail_id);
            }
            // The first row supplies both ids passed on below.
            DataRow dtGetGrnID = dsGetGrnID.Tables[0].Rows[0];

            // The grn_detail_id and lot_id from the humidity row follow item_id, then the
            // whole-input and split-input quantity and percentage pairs. The order must match the
            // SaveEtCashewProductionPeeling query.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online,
                DataAccess.SetQuerySubType.SaveEtCashewProductionPeeling, new[]{
                    new QueryParamML(ParamTypeML.Guid, info.id),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, info.location.id),
                    new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                    new QueryParamML(ParamTypeML.String, info.voucher_number.prefix),
                    new QueryParamML(ParamTypeML.Int, info.voucher_number.num),
                    new QueryParamML(ParamTypeML.String, info.voucher_number.suffix),
                    new QueryParamML(ParamTypeML.String, info.voucher_number.vno),
                    new QueryParamML(ParamTypeML.Date, info.vdate),
                    new QueryParamML(ParamTypeML.Guid, info.parent_detail_id),
                    new QueryParamML(ParamTypeML.Guid, info.item_id),
                    new QueryParamML(ParamTypeML.Guid, dtGetGrnID["grn_detail_id"]),
                    new QueryParamML(ParamTypeML.Guid, dtGetGrnID["lot_id"]),
                    new QueryParamML(ParamTypeML.Decimal, info.whole_input),
                    new QueryParamML(ParamTypeML.Decimal, info.whole_whole),
                    new QueryParamML(ParamTypeML.Decimal, info.whole_whole_per),
                    new QueryParamML(ParamTypeML.Decimal, info.whole_split),
                    new QueryParamML(ParamTypeML.Decimal, info.whole_split_per),
                    new QueryParamML(ParamTypeML.Decimal, info.whole_chura),
                    new QueryParamML(ParamTypeML.Decimal, info.whole_chura_per),
                    new QueryParamML(ParamTypeML.Decimal, info.whole_husk),
                    new QueryParamML(ParamTypeML.Decimal, info.whole_husk_per),
                    new QueryParamML(ParamTypeML.Decimal, info.split_input),
                    new QueryParamML(ParamTypeML.Decimal, info.split_split),
                    new QueryParamML(ParamTypeML.Decimal, info.split_split_per),
                    new QueryParamML(ParamTypeML.Decimal, info.split_chura),
                    new QueryParamML(ParamTypeML.Decimal, info.split_chura_per),
                    new QueryParamML(ParamTypeML.Decimal, info.split_husk),
                    new QueryParamML(ParamTypeML.Decimal, info.split_husk_per),
                    new QueryParamML(ParamTypeML.Int, approval_status.GetHashCode()),
                    new QueryParamML(ParamTypeML.String, info.narration),
                }));
            // Commits the peeling row and any validation commands, and returns the save result.
            return FABDataService.SaveTransactionList(apiData, VType, is_new_mode, info.id, approval_status, lstSetData);
        }

        /// <summary>
        /// Saves a nano grading record whose parent is a peeling record. It copies grn_detail_id
        /// and lot_id from that peeling row in the same way peeling copies them from humidity.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_CashewProductionNanoGrading(APIExtendedData apiData, AbMenuMaster VType, bool is_new_mode, ABICashewProductionNanoGrading info)
        {
            // Null info is refused before any member access.
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.InputParameterValueInvalid, "Invalid Input : info");
            }
            var lstSetData = new List<SetDataInfo>();

            var approval_status = AbApprovalStatus.NONE;
            string payment_mode = "NotApplicable";
            double net_invoice_value = 0;
            // Header validation, which may rewrite the location, voucher number, mode and approval
            // status by ref.
            ABServiceRetObject retObj = FABDataService.DataValidationTransaction(apiData, VType, ref is_new_mode, info, info.vdate,
                        info.id, net_invoice_value, ref info.location.id, "", payment_mode,
                        "", "", "", ref payment_mode, info.narration, info.common_property,
                        ref approval_status, ref info.voucher_number, null, lstSetData, false, "", "");
            // On a validation failure the result is returned and nothing is written.
            if (retObj.ReturnCode != APIReturnCode.OK)
            {
                return retObj;
            }

            // The parent id must be a GUID before it is added to the lookup text. Otherwise the
            // call returns InternalError.
            if (!AbValidateData.IsValidGUID(info.parent_detail_id))
            {
                return new ABServiceRetObject(APIReturnCode.InternalError, "Invalid input: info.parent_detail_id " + info.parent_detail_id);
            }
            string msg = "";
            // Reads grn_detail_id and lot_id from the peeling table for the parent id, scoped to
            // the caller's enterprise and company. The out message is ignored.
            DataSet dsGetGrnID = FABDataService.GetMisc(apiData, "select grn_detail_id, lot_id" +
                " from pbp_rcn_tr_prod_peeling " +
                " where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "' and id = '" + info.parent_detail_id + "'"
                , DatabaseType.Online, out msg, true);
            // When the peeling lookup is rejected, the save returns without writing.
            if (AbValidateData.IsNotValidDataSet(dsGetGrnID))
            {
                return new ABServiceRetObject(APIReturnCode.InternalError, "Invalid input: info.parent_detail_id " + info.parent_detail_id);
            }
            // Only the first row of the peeling lookup is used.
            DataRow dtGetGrnID = dsGetGrnID.Tables[0].Rows[0];

            // After the two inherited ids come whole_input, then eight bin quantity and percentage
            // pairs, then split, chura, husk and loss pairs, each quantity before its percentage.
            // The order must match the SaveEtCashewProductionNanoGrading query.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online,
                DataAccess.SetQuerySubType.SaveEtCashewProductionNanoGrading, new[]{
                    new QueryParamML(ParamTypeML.Guid, info.id),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, info.location.id),
                    new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
                    new QueryParamML(ParamTypeML.String, info.voucher_number.prefix),
                    new QueryParamML(ParamTypeML.Int, info.voucher_number.num),
                    new QueryParamML(ParamTypeML.String, info.voucher_number.suffix),
                    new QueryParamML(ParamTypeML.String, info.voucher_number.vno),
                    new QueryParamML(ParamTypeML.Date, info.vdate),
                    new QueryParamML(ParamTypeML.Guid, info.parent_detail_id),
                    new QueryParamML(ParamTypeML.Guid, info.item_id),
                    new QueryParamML(ParamTypeML.Guid, dtGetGrnID["grn_detail_id"]),
                    new QueryParamML(ParamTypeML.Guid, dtGetGrnID["lot_id"]),
                    new QueryParamML(ParamTypeML.Decimal, info.whole_input),
                    new QueryParamML(ParamTypeML.Decimal, info.bin1_qty),
                    new QueryParamML(ParamTypeML.Decimal, info.bin1_per),
                    new QueryParamML(ParamTypeML.Decimal, info.bin2_qty),
                    new QueryParamML(ParamTypeML.Decimal, info.bin2_per),
                    new QueryParamML(ParamTypeML.Decimal, info.bin3_qty),
                    new QueryParamML(ParamTypeML.Decimal, info.bin3_per),
                    new QueryParamML(ParamTypeML.Decimal, info.bin4_qty),
                    new QueryParamML(ParamTypeML.Decimal, info.bin4_per),
                    new QueryParamML(ParamTypeML.Decimal, info.bin5_qty),
                    new QueryParamML(ParamTypeML.Decimal, info.bin5_per),
                    new QueryParamML(ParamTypeML.Decimal, info.bin6_qty),
                    new QueryParamML(ParamTypeML.Decimal, info.bin6_per),
                    new QueryParamML(ParamTypeML.Decimal, info.bin7_qty),
                    new QueryParamML(ParamTypeML.Decimal, info.bin7_per),
                    new QueryParamML(ParamTypeML.Decimal, info.bin8_qty),
                    new QueryParamML(ParamTypeML.Decimal, info.bin8_per),
                    new QueryParamML(ParamTypeML.Decimal, info.split_qty),
                    new QueryParamML(ParamTypeML.Decimal, info.split_per),
                    new QueryParamML(ParamTypeML.Decimal, info.chura_qty),
                    new QueryParamML(ParamTypeML.Decimal, info.chura_per),
                    new QueryParamML(ParamTypeML.Decimal, info.husk_qty),
                    new QueryParamML(ParamTypeML.Decimal, info.husk_per),
                    new QueryParamML(ParamTypeML.Decimal, info.loss_qty),
                    new QueryParamML(ParamTypeML.Decimal, info.loss_per),
                    new QueryParamML(ParamTypeML.Int, approval_status.GetHashCode()),
                    new QueryParamML(ParamTypeML.String, info.narration),
                }));
            // Commits the nano grading row with any commands validation queued.
            return FABDataService.SaveTransactionList(apiData, VType, is_new_mode, info.id, approval_status, lstSetData);
        }

        /// <summary>
        /// Loads one boiling record with the same flow as the planning display. It also maps the
        /// boiler id and name, and the lot, output and open RCN values.
        /// </summary>
        internal static ABServiceRetObject Display_CashewProductionBoiling(string id, AbMenuMaster vtype)
        {
            var retObj = new ABServiceRetObject(APIReturnCode.InternalError, "Error");
            // Only null is refused before the try; other id values go to the query unchecked.
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InputParameterValueInvalid, "Invalid Input : id");
            }
            var table = new ABICashewProductionBoiling();
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(retObj);
                // Without context there is no enterprise or company to scope the query, so the
                // placeholder result is returned.
                if (apiData == null)
                {
                    return retObj;
                }
                // The permission result replaces the placeholder. On success it later carries the
                // JSON.
                retObj = FABConfigurationService.CheckForUserPermission(apiData, vtype, AbDocumentRightBasedAction.NONE);
                if (retObj.ReturnCode != APIReturnCode.OK)
                {
                    return retObj;
                }
                string msg = string.Empty;
                DataSet dsGetData = DataAccess.GetData(apiData, DatabaseType.Online,
                    DataAccess.GetQuerySubType.Display_CashewProductionBoiling,
                    out msg,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, id)
                    );
                // A data-layer message is returned as an internal error before the row is read.
                if (!string.IsNullOrWhiteSpace(msg))
                {
                    return new ABServiceRetObject(APIReturnCode.InternalError, msg);
                }
                // No matching row gives RecordNotFound rather than an error.
                if (ABConvert.IsEmptyDataSet(dsGetData))
                {
                    return new ABServiceRetObject(APIReturnCode.RecordNotFound, "No Record Found");
                }
                DataRow datarow = dsGetData.Tables[0].Rows[0];
                table.id = ABConvert.ToString(datarow["id"]);
                table.location.SetValue(datarow["branch_id"], datarow["branch_name"]);
                // The boiler is set as an id and name pair from the row, in the same way as the
                // location.
                table.boiler.SetValue(datarow["boiler_id"], datarow["boiler_name"]);
                table.parent_detail_id = ABConvert.ToString(datarow["parent_detail_id"]);
                table.item_id = ABConvert.ToString(datarow["item_id"]);
                FABDataService.DisplayVoucherNumber(table.voucher_number, datarow);
                table.vdate = ABConvert.ToDateTimeString(datarow["vdate"]);
                table.narration = ABConvert.ToString(datarow["remark"]);
                table.lot_qty = ABConvert.ToDouble(datarow["lot_qty"]);
                table.output_qty = ABConvert.ToDouble(datarow["output_qty"]);
                // open_rcn_per is read as a double here.
                table.open_rcn_per = ABConvert.ToDouble(datarow["open_rcn_per"]);
                table.common_property = FABDataService.Display_CommonProperty(apiData, retObj, vtype, table.id, net_invoice_value: 0, sqlDataRow: datarow);
                ABServiceRetObject check_readonly_reason = FABDataService.CheckForTransactionRights(apiData, vtype, false, ABConvert.ToDateTimeFromString(table.vdate, ""), table.id,
                    net_invoice_value: 0, table.location.id);
                // Missing edit rights only make the record read-only: readonly_reason is filled
                // and the record is still returned.
                if (check_readonly_reason.ReturnCode != APIReturnCode.OK)
                {
                    table.common_property.readonly_reason = check_readonly_reason.Message;
                }
                retObj.JsonDataTable = ABConvert.ClassToJson(table);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and returned as InternalError with the method name and the
                // exception text.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.InternalError, "API: Display_CashewProductionBoiling" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Loads one cutting record in the usual display flow. It also works out two totals that
        /// are never stored: total input and total output.
        /// </summary>
        internal static ABServiceRetObject Display_CashewProductionCutting(string id, AbMenuMaster vtype)
        {
            var retObj = new ABServiceRetObject(APIReturnCode.InternalError, "Error");
            // Only null is refused before the try.
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InputParameterValueInvalid, "Invalid Input : id");
            }
            var table = new ABICashewProductionCutting();
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(retObj);
                // No context ends the call with the placeholder result.
                if (apiData == null)
                {
                    return retObj;
                }
                // The permission result replaces the placeholder and, on success, receives the
                // JSON below.
                retObj = FABConfigurationService.CheckForUserPermission(apiData, vtype, AbDocumentRightBasedAction.NONE);
                if (retObj.ReturnCode != APIReturnCode.OK)
                {
                    return retObj;
                }
                string msg = string.Empty;
                DataSet dsGetData = DataAccess.GetData(apiData, DatabaseType.Online,
                    DataAccess.GetQuerySubType.Display_CashewProductionCutting,
                    out msg,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, id)
                    );
                // A data-layer message becomes an internal error.
                if (!string.IsNullOrWhiteSpace(msg))
                {
                    return new ABServiceRetObject(APIReturnCode.InternalError, msg);
                }
                // An empty result gives RecordNotFound.
                if (ABConvert.IsEmptyDataSet(dsGetData))
                {
                    return new ABServiceRetObject(APIReturnCode.RecordNotFound, "No Record Found");
                }
                DataRow datarow = dsGetData.Tables[0].Rows[0];
                table.id = ABConvert.ToString(datarow["id"]);
                table.location.SetValue(datarow["branch_id"], datarow["branch_name"]);
                // The boiler id and name are shown for cutting too, because the cutting save
                // stores info.boiler.id.
                table.boiler.SetValue(datarow["boiler_id"], datarow["boiler_name"]);
                table.parent_detail_id = ABConvert.ToString(datarow["parent_detail_id"]);
                table.item_id = ABConvert.ToString(datarow["item_id"]);
                FABDataService.DisplayVoucherNumber(table.voucher_number, datarow);
                table.vdate = ABConvert.ToDateTimeString(datarow["vdate"]);
                table.narration = ABConvert.ToString(datarow["remark"]);
                table.issue_qty = ABConvert.ToDouble(datarow["issue_qty"]);
                table.opening_uncut = ABConvert.ToDouble(datarow["opening_uncut"]);
                table.opening_unscoop = ABConvert.ToDouble(datarow["opening_unscoop"]);
                // Worked out, not read from the row. Example: issue 100, opening uncut 5 and
                // opening unscoop 3 give a total input of 108.
                table.total_input = table.issue_qty + table.opening_uncut + table.opening_unscoop;
                table.whole = ABConvert.ToDouble(datarow["whole_qty"]);
                table.split = ABConvert.ToDouble(datarow["split_qty"]);
                table.uncut = ABConvert.ToDouble(datarow["uncut_qty"]);
                table.unscoop = ABConvert.ToDouble(datarow["unscoop_qty"]);
                table.rejection = ABConvert.ToDouble(datarow["rejection_qty"]);
                // Also derived. Example: whole 60, split 20, uncut 4, unscoop 2 and rejection 1
                // give a total output of 87. total_kernal_output, in contrast, is read as stored.
                table.total_output = table.whole + table.split + table.uncut + table.unscoop + table.rejection;
                table.total_kernal_output = ABConvert.ToDouble(datarow["total_kernal_output"]);
                table.shell = ABConvert.ToDouble(datarow["shell_qty"]);
                table.net_lot_qty = ABConvert.ToDouble(datarow["net_lot_qty"]);
                table.kernel_per = ABConvert.ToDouble(datarow["kernel_per"]);
                table.lbs = ABConvert.ToDouble(datarow["lbs"]);
                table.boys = ABConvert.ToInt32(datarow["boys"]);
                table.ladies = ABConvert.ToInt32(datarow["ladies"]);
                // ladies2 is read separately from ladies, matching its own save parameter.
                table.ladies2 = ABConvert.ToInt32(datarow["ladies2"]);
                table.common_property = FABDataService.Display_CommonProperty(apiData, retObj, vtype, table.id, net_invoice_value: 0, sqlDataRow: datarow);
                ABServiceRetObject check_readonly_reason = FABDataService.CheckForTransactionRights(apiData, vtype, false, ABConvert.ToDateTimeFromString(table.vdate, ""), table.id,
                    net_invoice_value: 0, table.location.id);
                // A rights refusal becomes readonly_reason rather than a failed call.
                if (check_readonly_reason.ReturnCode != APIReturnCode.OK)
                {
                    table.common_property.readonly_reason = check_readonly_reason.Message;
                }
                retObj.JsonDataTable = ABConvert.ClassToJson(table);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and returned as InternalError naming this method.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.InternalError, "API: Display_CashewProductionCutting" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Loads one humidity borma record: the whole and split quantities and their input, output,
        /// shortage and shortage percentage values, in the usual display flow.
        /// </summary>
        internal static ABServiceRetObject Display_CashewProductionHumidityBorma(string id, AbMenuMaster vtype)
        {
            var retObj = new ABServiceRetObject(APIReturnCode.InternalError, "Error");
            // Only null is refused before the try.
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InputParameterValueInvalid, "Invalid Input : id");
            }
            var table = new ABICashewProductionHumidityBorma();
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(retObj);
                // No context ends the call with the placeholder result.
                if (apiData == null)
                {
                    return retObj;
                }
                // The permission result replaces the placeholder and later carries the JSON.
                retObj = FABConfigurationService.CheckForUserPermission(apiData, vtype, AbDocumentRightBasedAction.NONE);
                if (retObj.ReturnCode != APIReturnCode.OK)
                {
                    return retObj;
                }
                string msg = string.Empty;
                DataSet dsGetData = DataAccess.GetData(apiData, DatabaseType.Online,
                    DataAccess.GetQuerySubType.Display_CashewProductionHumidityBorma,
                    out msg,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, id)
                    );
                // A data-layer message is returned as an internal error.
                if (!string.IsNullOrWhiteSpace(msg))
                {
                    return new ABServiceRetObject(APIReturnCode.InternalError, msg);
                }
                // No row gives RecordNotFound.
                if (ABConvert.IsEmptyDataSet(dsGetData))
                {
                    return new ABServiceRetObject(APIReturnCode.RecordNotFound, "No Record Found");
                }
                DataRow datarow = dsGetData.Tables[0].Rows[0];
                table.id = ABConvert.ToString(datarow["id"]);
                table.location.SetValue(datarow["branch_id"], datarow["branch_name"]);
                table.parent_detail_id = ABConvert.ToString(datarow["parent_detail_id"]);
                table.item_id = ABConvert.ToString(datarow["item_id"]);
                FABDataService.DisplayVoucherNumber(table.voucher_number, datarow);
                table.vdate = ABConvert.ToDateTimeString(datarow["vdate"]);
                table.narration = ABConvert.ToString(datarow["remark"]);
                // The whole and split values come from the whole_qty and split_qty columns, while
                // the other members match their column names.
                table.whole = ABConvert.ToDouble(datarow["whole_qty"]);
                table.split = ABConvert.ToDouble(datarow["split_qty"]);
                table.whole_input = ABConvert.ToDouble(datarow["whole_input"]);
                table.whole_output = ABConvert.ToDouble(datarow["whole_output"]);
                table.whole_shortage = ABConvert.ToDouble(datarow["whole_shortage"]);
                table.whole_shortage_per = ABConvert.ToDouble(datarow["whole_shortage_per"]);
                table.split_input = ABConvert.ToDouble(datarow["split_input"]);
                table.split_output = ABConvert.ToDouble(datarow["split_output"]);
                table.split_shortage = ABConvert.ToDouble(datarow["split_shortage"]);
                table.split_shortage_per = ABConvert.ToDouble(datarow["split_shortage_per"]);
                table.common_property = FABDataService.Display_CommonProperty(apiData, retObj, vtype, table.id, net_invoice_value: 0, sqlDataRow: datarow);
                ABServiceRetObject check_readonly_reason = FABDataService.CheckForTransactionRights(apiData, vtype, false, ABConvert.ToDateTimeFromString(table.vdate, ""), table.id,
                    net_invoice_value: 0, table.location.id);
                // A refusal of edit rights marks the record read-only but still returns it.
                if (check_readonly_reason.ReturnCode != APIReturnCode.OK)
                {
                    table.common_property.readonly_reason = check_readonly_reason.Message;
                }
                retObj.JsonDataTable = ABConvert.ClassToJson(table);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and returned as InternalError with this method's name.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.InternalError, "API: Display_CashewProductionHumidityBorma" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Loads one peeling record: the whole-input and split-input breakdowns into whole, split,
        /// chura and husk, each with a percentage, in the usual display flow.
        /// </summary>
        internal static ABServiceRetObject Display_CashewProductionPeeling(string id, AbMenuMaster vtype)
        {
            var retObj = new ABServiceRetObject(APIReturnCode.InternalError, "Error");
            // Only null is refused before the try.
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InputParameterValueInvalid, "Invalid Input : id");
            }
            var table = new ABICashewProductionPeeling();
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(retObj);
                // No context ends the call with the placeholder result.
                if (apiData == null)
                {
                    return retObj;
                }
                // The permission result becomes the object returned on success.
                retObj = FABConfigurationService.CheckForUserPermission(apiData, vtype, AbDocumentRightBasedAction.NONE);
                if (retObj.ReturnCode != APIReturnCode.OK)
                {
                    return retObj;
                }
                string msg = string.Empty;
                DataSet dsGetData = DataAccess.GetData(apiData, DatabaseType.Online,
                    DataAccess.GetQuerySubType.Display_CashewProductionPeeling,
                    out msg,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, id)
                    );
                // A data-layer message is reported as an internal error.
                if (!string.IsNullOrWhiteSpace(msg))
                {
                    return new ABServiceRetObject(APIReturnCode.InternalError, msg);
                }
                // No row gives RecordNotFound.
                if (ABConvert.IsEmptyDataSet(dsGetData))
                {
                    return new ABServiceRetObject(APIReturnCode.RecordNotFound, "No Record Found");
                }
                DataRow datarow = dsGetData.Tables[0].Rows[0];
                table.id = ABConvert.ToString(datarow["id"]);
                table.location.SetValue(datarow["branch_id"], datarow["branch_name"]);
                table.parent_detail_id = ABConvert.ToString(datarow["parent_detail_id"]);
                table.item_id = ABConvert.ToString(datarow["item_id"]);
                FABDataService.DisplayVoucherNumber(table.voucher_number, datarow);
                table.vdate = ABConvert.ToDateTimeString(datarow["vdate"]);
                table.narration = ABConvert.ToString(datarow["remark"]);
                // Every member below reads the column of the same name, in the same groups the
                // peeling save writes.
                table.whole_input = ABConvert.ToDouble(datarow["whole_input"]);
                table.whole_whole = ABConvert.ToDouble(datarow["whole_whole"]);
                table.whole_whole_per = ABConvert.ToDouble(datarow["whole_whole_per"]);
                table.whole_split = ABConvert.ToDouble(datarow["whole_split"]);
                table.whole_split_per = ABConvert.ToDouble(datarow["whole_split_per"]);
                table.whole_chura = ABConvert.ToDouble(datarow["whole_chura"]);
                table.whole_chura_per = ABConvert.ToDouble(datarow["whole_chura_per"]);
                table.whole_husk = ABConvert.ToDouble(datarow["whole_husk"]);
                table.whole_husk_per = ABConvert.ToDouble(datarow["whole_husk_per"]);
                table.split_input = ABConvert.ToDouble(datarow["split_input"]);
                table.split_split = ABConvert.ToDouble(datarow["split_split"]);
                table.split_split_per = ABConvert.ToDouble(datarow["split_split_per"]);
                table.split_chura = ABConvert.ToDouble(datarow["split_chura"]);
                table.split_chura_per = ABConvert.ToDouble(datarow["split_chura_per"]);
                table.split_husk = ABConvert.ToDouble(datarow["split_husk"]);
                table.split_husk_per = ABConvert.ToDouble(datarow["split_husk_per"]);
                table.common_property = FABDataService.Display_CommonProperty(apiData, retObj, vtype, table.id, net_invoice_value: 0, sqlDataRow: datarow);
                ABServiceRetObject check_readonly_reason = FABDataService.CheckForTransactionRights(apiData, vtype, false, ABConvert.ToDateTimeFromString(table.vdate, ""), table.id,
                    net_invoice_value: 0, table.location.id);
                // Missing edit rights fill readonly_reason instead of failing.
                if (check_readonly_reason.ReturnCode != APIReturnCode.OK)
                {
                    table.common_property.readonly_reason = check_readonly_reason.Message;
                }
                retObj.JsonDataTable = ABConvert.ClassToJson(table);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and returned as InternalError naming this method.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.InternalError, "API: Display_CashewProductionPeeling" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Loads one nano grading record: whole input, eight bin quantity and percentage pairs, and
        /// split, chura, husk and loss pairs, in the usual display flow.
        /// </summary>
        internal static ABServiceRetObject Display_CashewProductionNanoGrading(string id, AbMenuMaster vtype)
        {
            var retObj = new ABServiceRetObject(APIReturnCode.InternalError, "Error");
            // Only null is refused before the try.
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InputParameterValueInvalid, "Invalid Input : id");
            }
            var table = new ABICashewProductionNanoGrading();
            try
            {
                APIExtendedData apiData = APIExtendedData.GetExtendedData(retObj);
                // No context ends the call with the placeholder result.
                if (apiData == null)
                {
                    return retObj;
                }
                // The permission result replaces the placeholder and carries the JSON on success.
                retObj = FABConfigurationService.CheckForUserPermission(apiData, vtype, AbDocumentRightBasedAction.NONE);
                if (retObj.ReturnCode != APIReturnCode.OK)
                {
                    return retObj;
                }
                string msg = string.Empty;
                DataSet dsGetData = DataAccess.GetData(apiData, DatabaseType.Online,
                    DataAccess.GetQuerySubType.Display_CashewProductionNanoGrading,
                    out msg,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, id)
                    );
                // A data-layer message is returned as an internal error.
                if (!string.IsNullOrWhiteSpace(msg))
                {
                    return new ABServiceRetObject(APIReturnCode.InternalError, msg);
                }
                // No matching row gives RecordNotFound.
                if (ABConvert.IsEmptyDataSet(dsGetData))
                {
                    return new ABServiceRetObject(APIReturnCode.RecordNotFound, "No Record Found");
                }
                DataRow datarow = dsGetData.Tables[0].Rows[0];
                table.id = ABConvert.ToString(datarow["id"]);
                table.location.SetValue(datarow["branch_id"], datarow["branch_name"]);
                table.parent_detail_id = ABConvert.ToString(datarow["parent_detail_id"]);
                table.item_id = ABConvert.ToString(datarow["item_id"]);
                FABDataService.DisplayVoucherNumber(table.voucher_number, datarow);
                table.vdate = ABConvert.ToDateTimeString(datarow["vdate"]);
                table.narration = ABConvert.ToString(datarow["remark"]);
                table.whole_input = ABConvert.ToDouble(datarow["whole_input"]);
                // The bins are read one by one, each quantity with its percentage, mirroring the
                // parameter order of the nano grading save.
                table.bin1_qty = ABConvert.ToDouble(datarow["bin1_qty"]);
                table.bin1_per = ABConvert.ToDouble(datarow["bin1_per"]);
                table.bin2_qty = ABConvert.ToDouble(datarow["bin2_qty"]);
                table.bin2_per = ABConvert.ToDouble(datarow["bin2_per"]);
                table.bin3_qty = ABConvert.ToDouble(datarow["bin3_qty"]);
                table.bin3_per = ABConvert.ToDouble(datarow["bin3_per"]);
                table.bin4_qty = ABConvert.ToDouble(datarow["bin4_qty"]);
                table.bin4_per = ABConvert.ToDouble(datarow["bin4_per"]);
                table.bin5_qty = ABConvert.ToDouble(datarow["bin5_qty"]);
                table.bin5_per = ABConvert.ToDouble(datarow["bin5_per"]);
                table.bin6_qty = ABConvert.ToDouble(datarow["bin6_qty"]);
                table.bin6_per = ABConvert.ToDouble(datarow["bin6_per"]);
                table.bin7_qty = ABConvert.ToDouble(datarow["bin7_qty"]);
                table.bin7_per = ABConvert.ToDouble(datarow["bin7_per"]);
                table.bin8_qty = ABConvert.ToDouble(datarow["bin8_qty"]);
                table.bin8_per = ABConvert.ToDouble(datarow["bin8_per"]);
                table.split_qty = ABConvert.ToDouble(datarow["split_qty"]);
                table.split_per = ABConvert.ToDouble(datarow["split_per"]);
                table.chura_qty = ABConvert.ToDouble(datarow["chura_qty"]);
                table.chura_per = ABConvert.ToDouble(datarow["chura_per"]);
                table.husk_qty = ABConvert.ToDouble(datarow["husk_qty"]);
                table.husk_per = ABConvert.ToDouble(datarow["husk_per"]);
                table.loss_qty = ABConvert.ToDouble(datarow["loss_qty"]);
                table.loss_per = ABConvert.ToDouble(datarow["loss_per"]);
                table.common_property = FABDataService.Display_CommonProperty(apiData, retObj, vtype, table.id, net_invoice_value: 0, sqlDataRow: datarow);
                ABServiceRetObject check_readonly_reason = FABDataService.CheckForTransactionRights(apiData, vtype, false, ABConvert.ToDateTimeFromString(table.vdate, ""), table.id,
                    net_invoice_value: 0, table.location.id);
                // A refusal of edit rights is reported through readonly_reason, and the record is
                // still returned.
                if (check_readonly_reason.ReturnCode != APIReturnCode.OK)
                {
                    table.common_property.readonly_reason = check_readonly_reason.Message;
                }
                retObj.JsonDataTable = ABConvert.ClassToJson(table);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and returned as InternalError with this method's name and
                // the exception message.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.InternalError, "API: Display_CashewProductionNanoGrading" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion Cashew
    }
}
