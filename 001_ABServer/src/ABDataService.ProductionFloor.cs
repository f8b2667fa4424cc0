/*
 * Serves request endpoints for batch purchase rates, wanting lists, production floor and BOM
 * production documents, employee shifts, late-in and early-out rules, holidays, physical stock
 * taking, several short lists and copying barcodes into et_barcode. Most methods follow one path:
 * start from an Error result, resolve the caller's APIExtendedData (returning that Error result
 * when it comes back null), then either hand off to FABDataService or FABHRPayroll, or run a query
 * through DataAccess.GetData or FABDataService.GetMisc and serialize the result to JSON. Several
 * save methods work in two phases: a helper fills a shared List<SetDataInfo> and returns a status,
 * and DataAccess.SetData runs the collected statements only when that status is OK. Exceptions
 * inside the try blocks are logged through ABLogger and turned into an Error result prefixed with
 * the endpoint name. Methods that forward straight to a helper, and InsertIssueInBarcode, have no
 * such handler in this file.
 */
using System;
using System.Collections.Generic;
using Integration;
using System.Reflection;
using ABGeneral;
using MySql.Data.MySqlClient;
using System.Linq;

using System.Data;
using StackExchange.Redis;
using Newtonsoft.Json;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        /// <summary>
        /// Looks up the rate and three misc rates from the most recently updated purchase or
        /// purchase-invoice line for this party, item and batch, and returns them as
        /// AbBatchRateInfo JSON. batch_no and party_id are required, while a null item_id is
        /// searched as an empty string. When nothing matches, the result is OK with an empty
        /// message and no JsonDataTable, so callers must read a missing table as "no earlier rate"
        /// rather than as a failure.
        /// </summary>
        public ABServiceRetObject GetBatchPurchaseRate(
            string batch_no,
            string party_id, string item_id)
        {
            // Starts as Error so that an early return after a failed context lookup reports
            // failure instead of success.
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            if (batch_no == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : batch_no");
            }
            if (party_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : party_id");
            }
            AbBatchRateInfo info = new AbBatchRateInfo();
            try
            {
                // The enterprise and company ids scoping both queries below come from this
                // context; when it is null the preset Error object goes back unchanged.
                APIExtendedData apiEData = APIExtendedData.GetExtendedData(retObject, false, "");
                if (apiEData == null) return retObject;
                string errmsg = string.Empty;
                DataSet dsTemp1 = null;
                // The same query is written in two dialects. The first uses LIMIT 1 and
                // MySqlHelper.EscapeString for the caller's values, and the MDB branch uses TOP 1,
                // parenthesized nested joins and doubled single quotes. A change to columns or
                // filters has to be made in both strings, or the two modes return different rates.
                if (!offlineparameters.isMDBDataModeforService())
                {
                    // Because the WHERE clause tests et_batch.item_id and et_batch.batch_no, only
                    // invoice lines with a matching batch row survive, even though the joins are
                    // outer joins. Sorting by updated_at descending and keeping one row picks the
                    // latest line. For example, two purchases of batch B1 from the same party
                    // yield the rate of whichever invoice was updated last.
                    dsTemp1 = FABDataService.GetMisc(apiEData, @" select det.rate, det.misc1_rate, det.misc2_rate, det.misc3_rate " +
                                               " from tr_invoice p " +
                                               " left outer join tr_invoice_detail det on det.vid = p.id " +
                                               " left outer join et_batch on et_batch.detail_id = det.id " +
                                               " where p.enterprise_id = '" + apiEData.enterprise_id + "' and p.company_id = '" + apiEData.company_id + "' " +
                                               " and p.vtype in (" + ((int)AbMenuMaster.Purchase) + ", " + ((int)AbMenuMaster.PurchaseInvoice) + ") and p.party_id = '" + MySqlHelper.EscapeString(party_id) + "' " +
                                               " and et_batch.item_id = '" + MySqlHelper.EscapeString(item_id ?? "") + "' and et_batch.batch_no = '" + MySqlHelper.EscapeString(batch_no) + "' " +
                                               " order by p.updated_at desc " +
                                               " limit 1 ", DatabaseType.Online, out errmsg);

                }
                else
                {
                    // Here the single-row cap comes from TOP 1 in the select list, so no limit
                    // clause follows the ORDER BY.
                    dsTemp1 = FABDataService.GetMisc(apiEData, @" select top 1 det.rate, det.misc1_rate, det.misc2_rate, det.misc3_rate " +
                                               " from ((tr_invoice p " +
                                               " left outer join tr_invoice_detail det on det.vid = p.id) " +
                                               " left outer join et_batch on et_batch.detail_id = det.id) " +
                                               " where p.enterprise_id = '" + apiEData.enterprise_id + "' and p.company_id = '" + apiEData.company_id + "' " +
                                               " and p.vtype in (" + ((int)AbMenuMaster.Purchase) + ", " + ((int)AbMenuMaster.PurchaseInvoice) + ") and p.party_id = '" + party_id.Replace("'", "''") + "' " +
                                               " and et_batch.item_id = '" + (item_id ?? "").Replace("'", "''") + "' and et_batch.batch_no = '" + batch_no.Replace("'", "''") + "' " +
                                               " order by p.updated_at desc ", DatabaseType.Online, out errmsg);

                }

                // A non-blank errmsg from GetMisc means the query failed, and its text becomes the
                // error message instead of an empty-data reply.
                if (!string.IsNullOrWhiteSpace(errmsg))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, errmsg);
                }

                if (ABGeneral.ABConvert.IsEmptyDataSet(dsTemp1))
                {
                    return new ABServiceRetObject(APIReturnCode.OK, "");
                }
                // Only row zero is read, which is the single latest match the query already
                // narrowed to.
                DataRow dr = dsTemp1.Tables[0].Rows[0];
                info.rate = ABConvert.ToDouble(dr["rate"]);
                info.misc1_rate = ABConvert.ToDouble(dr["misc1_rate"]);
                info.misc2_rate = ABConvert.ToDouble(dr["misc2_rate"]);
                info.misc3_rate = ABConvert.ToDouble(dr["misc3_rate"]);

                // The four rates travel as a serialized class on the same retObject, which
                // ReturnOK then marks successful.
                retObject.JsonDataTable = ABConvert.ClassToJson(info);

                return AbGeneralFunction.ReturnOK(retObject);


            }
            catch (Exception e)
            {
                // The exception is logged with the current method, and the caller gets an Error
                // whose message begins with the endpoint name followed by the exception text.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e, e.Message,"");
                return new ABServiceRetObject(APIReturnCode.Error,
                "API: GetBatchPurchaseRate" + Environment.NewLine + e.Message.ToString());
            }

        }

        #region Wanting ---------------------------------------------------------------

        /// <summary>
        /// Writes one SaveWanting row per AbIIDValue, each with a freshly generated Guid id and the
        /// server's local DateTime.Now. The parameters are positional (id, timestamp, enterprise,
        /// company, item id, name), so their order must stay in step with the SaveWanting query in
        /// DataAccess. A null list throws inside the try and comes back as an Error result.
        /// </summary>
        public ABServiceRetObject SaveWanting(List<AbIIDValue> info_list)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiEData = APIExtendedData.GetExtendedData(retObject, false, "");
                if (apiEData == null) return retObject;

                List<SetDataInfo> lstSDI = new List<SetDataInfo>();
                foreach (AbIIDValue item in info_list)
                {
                    // Statements are only collected inside the loop, and all of them are handed to
                    // SetData in one call afterwards. The item name is sent as a string parameter
                    // sized 200.
                    lstSDI.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveWanting,
                        new QueryParamML[] {
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiEData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiEData.company_id),
                        new QueryParamML(ParamTypeML.Guid, item.id),
                        new QueryParamML(ParamTypeML.String, item.name, 200)
                    }));
                }

                return DataAccess.SetData(apiEData, lstSDI);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e, e.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error,
                "API: SaveWanting" + Environment.NewLine + e.Message.ToString());
            }
        }

        /// <summary>
        /// Runs the ProcessWanting statement once for each id string, binding each one as a
        /// Guid-typed parameter. Every statement is collected first and then passed to SetData
        /// together, as in SaveWanting.
        /// </summary>
        public ABServiceRetObject ProcessWanting(List<string> info_list)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiEData = APIExtendedData.GetExtendedData(retObject, false, "");
                if (apiEData == null) return retObject;

                List<SetDataInfo> lstSDI = new List<SetDataInfo>();
                foreach (string id in info_list)
                {
                    lstSDI.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.ProcessWanting,
                        new QueryParamML[] {
                        new QueryParamML(ParamTypeML.Guid, id)
                    }));
                }

                return DataAccess.SetData(apiEData, lstSDI);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e, e.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error,
                "API: ProcessWanting" + Environment.NewLine + e.Message.ToString());
            }
        }

        #endregion

        #region Production Floor ---------------------------------------------------------------
        #region ProductionFloor -----

        /// <summary>
        /// Resolves the request context and leaves checks and persistence to
        /// FABDataService.SaveUpdate_ProductionFloor, passing is_new_mode and the master object on
        /// unchanged.
        /// </summary>
        public ABServiceRetObject SaveUpdate_ProductionFloor(
            bool is_new_mode,
            AbISingleLineMaster master)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData apiEData = APIExtendedData.GetExtendedData(retObject, false, "");
                if (apiEData == null) return retObject;

                return FABDataService.SaveUpdate_ProductionFloor(apiEData, is_new_mode, master);


            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e, e.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error,
                "API: SaveUpdate_ProductionFloor" + Environment.NewLine + e.Message.ToString());
            }

        }

        /// <summary>
        /// Loads one production floor master by id for the current enterprise and company, but only
        /// after confirming that the caller has View rights on ProductionFloor. A null id is
        /// rejected before any lookup, and an empty result gives NoRecords rather than OK.
        /// </summary>
        public ABServiceRetObject Display_ProductionFloor(string id)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : id");
            }

            AbISingleLineMaster info = new AbISingleLineMaster();
            try
            {
                APIExtendedData apiEData = APIExtendedData.GetExtendedData(retObject, false, "");
                if (apiEData == null) return retObject;

                // retObject is replaced by the permission result. A non-OK result is returned as
                // it is, and on OK the same object later carries the JSON payload.
                retObject = FABConfigurationService.CheckForUserPermission(apiEData,
                        AbMenuMaster.ProductionFloor, AbDocumentRightBasedAction.View);
                if (retObject.ReturnCode != APIReturnCode.OK) return retObject;


                string errmsg = string.Empty;
                // Parameters are bound by position as enterprise, company, then record id,
                // matching the DisplayProductionFloor query.
                DataSet dsTemp = DataAccess.GetData(apiEData, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayProductionFloor,
                    out errmsg, new QueryParamML[] {
                    new QueryParamML(ParamTypeML.Guid, apiEData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiEData.company_id),
                    new QueryParamML(ParamTypeML.Guid, id)
                });

                if (!string.IsNullOrWhiteSpace(errmsg))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, errmsg);
                }

                if (ABGeneral.ABConvert.IsEmptyDataSet(dsTemp))
                {
                    return new ABServiceRetObject(APIReturnCode.NoRecords, "No Record Found");
                }
                DataRow dr = dsTemp.Tables[0].Rows[0];
                // Passing the id through ToGuid means the returned id text is always in Guid form,
                // whatever form the column value arrives in.
                info.id = ABConvert.ToGuid(dr["id"]).ToString();
                info.name = ABConvert.ToString(dr["name"]);

                // DisplayCode fills info.code_config by reference from this same DataRow.
                FABDataService.DisplayCode(ref info.code_config, dr);

                info.inactive = ABConvert.ToBoolean(dr["inactive"]);


                retObject.JsonDataTable = ABConvert.ClassToJson(info);

                return AbGeneralFunction.ReturnOK(retObject);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e, e.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error,
                "API: Display_ProductionFloor" + Environment.NewLine + e.Message.ToString());
            }
        }
        #endregion

        #region ProductionFloor Material ---------

        /// <summary>
        /// Forwards directly to FABDataService. The helper takes id first and vtype second, the
        /// reverse of this method's parameter order. No context lookup or exception handling
        /// happens at this level.
        /// </summary>
        public ABServiceRetObject Display_ProductionFloorMaterial(AbMenuMaster vtype, string id)
        {
            return FABDataService.Display_ProductionFloorMaterial(id, vtype);
        }

        /// <summary>
        /// Resolves the context and passes vtype, is_new_mode and the material document to
        /// FABDataService, which does the saving. Only exceptions raised here or in the helper are
        /// turned into an Error result.
        /// </summary>
        public ABServiceRetObject SaveUpdate_ProductionFloorMaterial(
            AbMenuMaster vtype,
            bool is_new_mode,
            AbIProductionFloorMaterial info)
        {

            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData apiEData = APIExtendedData.GetExtendedData(retObject, false, "");
                if (apiEData == null) return retObject;

                return FABDataService.SaveUpdate_ProductionFloorMaterial(apiEData, vtype, is_new_mode, info);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e, e.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error,
                "API: SaveUpdate_ProductionFloorMaterial" + Environment.NewLine + e.Message.ToString());
            }

        }

        #endregion
        #endregion


        #region BOM Based Production ---------------------------------------------------------------

        /// <summary>
        /// Forwards to FABDataService with id and vtype swapped relative to this method's
        /// parameters, without a context lookup or try block here.
        /// </summary>
        public ABServiceRetObject Display_BOMBasedProduction(AbMenuMaster vtype, string id)
        {
            return FABDataService.Display_BOMBasedProduction(id, vtype);
        }

        /// <summary>
        /// Same wrapper shape as SaveUpdate_ProductionFloorMaterial: context lookup, then
        /// FABDataService.SaveUpdate_BOMBasedProduction with vtype, mode and document passed
        /// through.
        /// </summary>
        public ABServiceRetObject SaveUpdate_BOMBasedProduction(
            AbMenuMaster vtype,
            bool is_new_mode,
            ABIBomProduction info)
        {

            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData apiEData = APIExtendedData.GetExtendedData(retObject, false, "");
                if (apiEData == null) return retObject;

                return FABDataService.SaveUpdate_BOMBasedProduction(apiEData, vtype, is_new_mode, info);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e, e.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error,
                "API: SaveUpdate_BOMBasedProduction" + Environment.NewLine + e.Message.ToString());
            }
        }


        #endregion


        #region HR and Payroll ---------------------------------------------------------------

        #region EMPLOYEE SHIFT ---------------------------------------------------------------

        /// <summary>
        /// Returns every row of the GetEmployeeForDate query for the given date as a JSON table.
        /// for_date is checked for null before the Error result or the context is created. The
        /// string is bound as a Date-typed parameter, so it must be in a form that parameter type
        /// accepts. An empty result is OK with an empty message and no table.
        /// </summary>
        public ABServiceRetObject GetEmployeeForDate(
            string for_date)
        {
            if (for_date == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: for_date");
            }

            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiEData = APIExtendedData.GetExtendedData(retObject, false, "");
                if (apiEData == null) return retObject;

                string errmsg = string.Empty;
                DataSet dsTemp = DataAccess.GetData(apiEData, DatabaseType.Online, DataAccess.GetQuerySubType.GetEmployeeForDate,
                    out errmsg, new QueryParamML[] {
                    new QueryParamML(ParamTypeML.Guid, apiEData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiEData.company_id),
                    new QueryParamML(ParamTypeML.Date, for_date)
                   });

                if (!string.IsNullOrWhiteSpace(errmsg))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, errmsg);
                }
                if (ABConvert.IsEmptyDataSet(dsTemp))
                {
                    return new ABServiceRetObject(APIReturnCode.OK, "");
                }

                // DataTableToJSon serializes the whole first table. The Display methods, by
                // contrast, read only row zero into a class.
                retObject.JsonDataTable = ABConvert.DataTableToJSon(dsTemp.Tables[0]);

                return AbGeneralFunction.ReturnOK(retObject);

            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e, e.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error,
                "API: GetEmployeeForDate " + Environment.NewLine + e.Message.ToString());
            }

        }

        /// <summary>
        /// Same flow as Display_ProductionFloor, checked against EmployeeShift View rights, and it
        /// also returns the predefined flag, in and out times, and fl_names. Here the id column is
        /// returned as stored text through ABConvert.ToString, without the Guid round-trip.
        /// </summary>
        public ABServiceRetObject Display_EmployeeShift(string id)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : id");
            }

            AbIEmployeeShift info = new AbIEmployeeShift();
            try
            {
                APIExtendedData apiEData = APIExtendedData.GetExtendedData(retObject, false, "");
                if (apiEData == null) return retObject;

                retObject = FABConfigurationService.CheckForUserPermission(apiEData,
                        AbMenuMaster.EmployeeShift, AbDocumentRightBasedAction.View);
                if (retObject.ReturnCode != APIReturnCode.OK) return retObject;


                string errmsg = string.Empty;
                DataSet dsTemp = DataAccess.GetData(apiEData, DatabaseType.Online, DataAccess.GetQuerySubType.Display_EmployeeShift,
                    out errmsg, new QueryParamML[] {
                    new QueryParamML(ParamTypeML.Guid, apiEData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiEData.company_id),
                    new QueryParamML(ParamTypeML.Guid, id)
                });

                if (!string.IsNullOrWhiteSpace(errmsg))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, errmsg);
                }

                if (ABGeneral.ABConvert.IsEmptyDataSet(dsTemp))
                {
                    return new ABServiceRetObject(APIReturnCode.NoRecords, "No Record Found");
                }
                DataRow dr = dsTemp.Tables[0].Rows[0];
                info.id = ABConvert.ToString(dr["id"]);
                info.name = ABConvert.ToString(dr["name"]);

                FABDataService.DisplayCode(ref info.code_config, dr);

                info.predefined = ABConvert.ToBoolean(dr["predefined"]);
                info.inactive = ABConvert.ToBoolean(dr["inactive"]);
                // The in and out times are converted with ToDateTimeString, so the client receives
                // them as text rather than typed values.
                info.in_time = ABConvert.ToDateTimeString(dr["in_time"]);
                info.out_time = ABConvert.ToDateTimeString(dr["out_time"]);

                // GetFLNames is called with the permission-result retObject and the shift id
                // before serialization, so its output ends up inside the same JSON.
                info.fl_names = FABDataService.GetFLNames(apiEData, retObject, apiEData.enterprise_id, apiEData.company_id, id);

                retObject.JsonDataTable = ABConvert.ClassToJson(info);

                return AbGeneralFunction.ReturnOK(retObject);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e, e.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error,
                "API: Display_EmployeeShift" + Environment.NewLine + e.Message.ToString());
            }
        }

        /// <summary>
        /// After the context lookup, FABHRPayroll.SaveUpdate_EmployeeShift does the actual checking
        /// and saving with is_new_mode and shift_info passed through.
        /// </summary>
        public ABServiceRetObject SaveUpdate_EmployeeShift(
            bool is_new_mode,
            AbIEmployeeShift shift_info)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData apiEData = APIExtendedData.GetExtendedData(retObject, false, "");
                if (apiEData == null) return retObject;

                return FABHRPayroll.SaveUpdate_EmployeeShift(apiEData, is_new_mode, shift_info);

            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e, e.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error,
                "API: SaveUpdate_EmployeeShift" + Environment.NewLine + e.Message.ToString());
            }

        }


        #endregion

        #region EMPLOYEE LATE/EARLY RULE ---------------------------------------------------------------

        /// <summary>
        /// Late-in and early-out rules share one FABHRPayroll implementation, and the AbMenuMaster
        /// value fixed here is the only thing that tells the two kinds apart. No context lookup or
        /// try block happens at this level.
        /// </summary>
        public ABServiceRetObject Display_EmployeeLateInRule(string id)
        {
            return FABHRPayroll.Display_EmployeeLateEarlyRule(AbMenuMaster.EmployeeLateIn, id);
        }

        /// <summary>
        /// Saves through the shared late/early helper with EmployeeLateIn fixed. Callers therefore
        /// cannot save a late-in rule as any other kind through this endpoint.
        /// </summary>
        public ABServiceRetObject SaveUpdate_EmployeeLateInRule(bool is_new_mode, AbIEmployeeLateEarlyRule rule)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData apiEData = APIExtendedData.GetExtendedData(retObject, false, "");
                if (apiEData == null) return retObject;

                return FABHRPayroll.SaveUpdate_EmployeeLateEarlyRule(apiEData, AbMenuMaster.EmployeeLateIn, is_new_mode, rule);


            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e, e.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error,
                "API: SaveUpdate_EmployeeLateInRule" + Environment.NewLine + e.Message.ToString());
            }

        }

        /// <summary>
        /// Mirror of Display_EmployeeLateInRule with EmployeeEarlyOut as the selecting menu value.
        /// </summary>
        public ABServiceRetObject Display_EmployeeEarlyOutRule(string id)
        {
            return FABHRPayroll.Display_EmployeeLateEarlyRule(AbMenuMaster.EmployeeEarlyOut, id);
        }

        /// <summary>
        /// Mirror of SaveUpdate_EmployeeLateInRule with EmployeeEarlyOut fixed.
        /// </summary>
        public ABServiceRetObject SaveUpdate_EmployeeEarlyOutRule(bool is_new_mode, AbIEmployeeLateEarlyRule rule)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData apiEData = APIExtendedData.GetExtendedData(retObject, false, "");
                if (apiEData == null) return retObject;

                return FABHRPayroll.SaveUpdate_EmployeeLateEarlyRule(apiEData, AbMenuMaster.EmployeeEarlyOut, is_new_mode, rule);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e, e.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error,
                "API: SaveUpdate_EmployeeEarlyOutRule" + Environment.NewLine + e.Message.ToString());
            }
        }

        #endregion

        #region HOLIDAY ---------------------------------------------------------------

        /// <summary>
        /// Two-phase save: FABHRPayroll.SaveUpdate_Holiday adds the statements for for_year's
        /// holidays to lstSDI and returns a status. DataAccess.SetData runs the list only when that
        /// status is OK, so a rejected request writes nothing from this call.
        /// </summary>
        public ABServiceRetObject SaveUpdate_Holiday(
            int for_year,
            List<AbIHolidays> holidays)
        {
            // The list is created before the try so that the helper appends into the same instance
            // that SetData later executes.
            List<SetDataInfo> lstSDI = new List<SetDataInfo>();
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiEData = APIExtendedData.GetExtendedData(retObject, false, "");
                if (apiEData == null) return retObject;

                // retObject now holds the helper's verdict. A non-OK verdict is returned directly,
                // together with its message.
                retObject = FABHRPayroll.SaveUpdate_Holiday(apiEData, for_year, holidays,
                    lstSDI
                    );
                if (retObject.ReturnCode != APIReturnCode.OK) return retObject;

                return DataAccess.SetData(apiEData, lstSDI);

            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e, e.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error,
                "API: SaveUpdate_Holiday" + Environment.NewLine + e.Message.ToString());
            }

        }


        /// <summary>
        /// Same two-phase pattern as SaveUpdate_Holiday. Year, month and weekday are handed to
        /// FABHRPayroll along with the roster entries, and the statements it collects run only
        /// after it returns OK.
        /// </summary>
        public ABServiceRetObject SaveUpdate_RosterHoliday(
            int for_year,
            int for_month,
            int weekday,
            List<ABRosterHoliday> lst_info )
        {
            List<SetDataInfo> lstSDI = new List<SetDataInfo>();
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiEData = APIExtendedData.GetExtendedData(retObject, false, "");
                if (apiEData == null) return retObject;

                retObject = FABHRPayroll.SaveUpdate_RosterHoliday(apiEData, 
                    for_year, for_month, weekday, 
                    lst_info,lstSDI
                    );
                // If the helper's result is not OK, its result is returned directly and SetData
                // never runs.
                if (retObject.ReturnCode != APIReturnCode.OK) return retObject;

                return DataAccess.SetData(apiEData, lstSDI);

            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e, e.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error,
                "API: SaveUpdate_RosterHoliday" + Environment.NewLine + e.Message.ToString());
            }

        }



        #endregion
        #endregion


        #region PHYSICAL ITEM COUNT ---------------------------------------------------------------

        /// <summary>
        /// Two-phase save for a physical stock taking: FABDataService builds the statements into
        /// lstSDI, and SetData executes them only after an OK status.
        /// </summary>
        public ABServiceRetObject SaveUpdate_PhysicalStockTacking(
            bool is_new_mode,
            AbPhysicalStockTaking info
            )
        {
            List<SetDataInfo> lstSDI = new List<SetDataInfo>();
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiEData = APIExtendedData.GetExtendedData(retObject, false, "");
                if (apiEData == null) return retObject;

                retObject = FABDataService.SaveUpdate_PhysicalStockTacking(apiEData, is_new_mode, info, lstSDI);
                if (retObject.ReturnCode != APIReturnCode.OK) return retObject;
                return DataAccess.SetData(apiEData, lstSDI);

            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e, e.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error,
                "API: SaveUpdate_PhysicalStockTacking" + Environment.NewLine + e.Message.ToString());
            }

        }


        /// <summary>
        /// Passes master_id straight to FABDataService, with no null check, context lookup or
        /// exception handling here.
        /// </summary>
        public ABServiceRetObject Display_PhysicalStockTacking(string master_id)
        {
            return FABDataService.Display_PhysicalStockTacking(master_id);
        }


        /// <summary>
        /// vdate must be non-blank. location_id and warehouse_id are each run through
        /// ABConvert.ToString and joined with a pipe into the one filter argument, location first.
        /// For example, location L1 and warehouse W7 become "L1|W7".
        /// </summary>
        public ABServiceRetObject ShortList_ItemWithBalance(
            string vdate, string location_id, string warehouse_id)
        {
            if (string.IsNullOrWhiteSpace(vdate))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : vdate");
            }

            // The list type ItemWithBalance, an empty new_id and AbMenuMaster.NA are fixed here,
            // and vdate is passed in its own argument slot.
            return FABDataService.GetShortList(null, AbMasterListType.ItemWithBalance, "",
                AbMenuMaster.NA, ABConvert.ToString(location_id) + "|" + ABConvert.ToString(warehouse_id), "", vdate, false);
        }
        #endregion


        #region Shipping Address ---------------------------------------------------------------
        /// <summary>
        /// Requires new_id and passes under_party_id as the filter for the sales shipping-address
        /// list. The POS variant below differs only in the list type.
        /// </summary>
        public ABServiceRetObject ShortList_ShippingAddress(string new_id, string under_party_id, AbMenuMaster vtype)
        {
            if (new_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : new_id");
            }

            return FABDataService.GetShortList(null, AbMasterListType.ShippingAddressSales, new_id, vtype, under_party_id);
        }

        /// <summary>
        /// Same checks and arguments as ShortList_ShippingAddress, but the ShippingAddressPOS list
        /// type is requested.
        /// </summary>
        public ABServiceRetObject ShortList_ShippingAddressPOS(string new_id, string under_party_id, AbMenuMaster vtype)
        {
            if (new_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : new_id");
            }

            return FABDataService.GetShortList(null, AbMasterListType.ShippingAddressPOS, new_id, vtype, under_party_id);
        }
        #endregion


        #region Bill of material ---------------------------------------------------------------
        /// <summary>
        /// Both ids are required. finish_item_id becomes the filter argument of the BillOfMaterial
        /// short list, and the menu value is fixed to NA.
        /// </summary>
        public ABServiceRetObject ShortList_BillOfMaterial( string finish_item_id, string new_id)
        {
            if (finish_item_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : finish_item_id");
            }

            if (new_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "Invalid Input : new_id");
            }

            return FABDataService.GetShortList(null, AbMasterListType.BillOfMaterial, new_id, AbMenuMaster.NA, finish_item_id);
        }

        #endregion

        #region Production ---------------------------------------------------------------
        #region Joborder Issue ---------------------------------------------------------------
        /// <summary>
        /// Returns pending issue-to-production-floor voucher rows for a branch as a JSON table. A
        /// null Branch_id is rejected, while VDate and vid are bound as given. Branch_id goes
        /// through ABConvert.ToGuid before it is bound.
        /// </summary>
        public ABServiceRetObject GetPendingIssueToProdFloorVoucher(string Branch_id, string VDate, string vid)
        {
            if (Branch_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: Branch_id");
            }

            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");
            try
            {
                APIExtendedData apiEData = APIExtendedData.GetExtendedData(retObject, false, "");
                if (apiEData == null) return retObject;

                string errmsg = string.Empty;
                // Parameters are bound by position: enterprise, company, branch Guid, the date,
                // then the voucher id.
                DataSet dsTemp = DataAccess.GetData(apiEData, DatabaseType.Online, DataAccess.GetQuerySubType.GetPendingIssueToProdFloorVoucher,
                    out errmsg, new QueryParamML[] {
                    new QueryParamML(ParamTypeML.Guid, apiEData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiEData.company_id),
                    new QueryParamML(ParamTypeML.Guid, ABConvert.ToGuid(Branch_id)),
                    new QueryParamML(ParamTypeML.Date, VDate),
                    new QueryParamML(ParamTypeML.Guid, vid)
                   });

                if (!string.IsNullOrWhiteSpace(errmsg))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, errmsg);
                }
                // An empty result returns OK with the method name as its message and no table.
                // Callers should therefore test for the table rather than for an empty message.
                if (ABConvert.IsEmptyDataSet(dsTemp))
                {
                    return new ABServiceRetObject(APIReturnCode.OK, "GetPendingIssueToProdFloorVoucher");
                }

                retObject.JsonDataTable = ABConvert.DataTableToJSon(dsTemp.Tables[0]);

                return AbGeneralFunction.ReturnOK(retObject);

            }
            catch (Exception e)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e, e.Message, "");
                return new ABServiceRetObject(APIReturnCode.Error,
                "API: GetPendingJobworkIssueVNo " + Environment.NewLine + e.Message.ToString());
            }

        }

        #endregion
        #endregion

        #region Stocktransfer barcode ---------------------------------------------------------------
        /// <summary>
        /// Copies invoice detail lines that carry a barcode into et_barcode, one INSERT per line.
        /// The NOT IN test against et_barcode.detail_id skips lines already copied, so a repeat run
        /// adds only the new ones. The context lookup, query and inserts are not inside a try here,
        /// so an exception goes to this method's caller.
        /// </summary>
        public ABServiceRetObject InsertIssueInBarcode()
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");

            APIExtendedData apiEData = APIExtendedData.GetExtendedData(retObject, false, "");
            if (apiEData == null) return retObject;

            string errmsg = "";
            // Joins the invoice header for vdate, the item master for garment type and markup, and
            // et_stock for sales and wholesale rates. ri_tag is computed as 0 when det.vtype is 8
            // and 1 otherwise. The barcode test drops lines without a barcode, and the vtype list
            // limits which document types are copied.
            DataSet dsTemp = FABDataService.GetMisc(apiEData, "Select det.enterprise_id,det.company_id,det.vid,det.id,det.vtype,det.barcode,det.item_id," +
                "det.attribute1_id,det.attribute2_id,det.attribute3_id,det.attribute4_id,det.attribute5_id,det.qty,st.sales_rate,mst_item.garment_item_type,det.mrp," +
                "st.wholesale_rate,inv.vdate,mst_item.markup_percentage,iif(det.vtype = 8, 0, 1) as ri_tag,det.pack_qty,det.gpack_qty " +
                " from (((tr_invoice_detail det " +
                " left outer join tr_invoice inv on inv.id = det.vid) " +
                " left outer join mst_item on mst_item.id = det.item_id) " +
                " left outer join et_stock st on st.detail_id = det.id) " +
                " where (det.barcode & '') <> '' and det.vtype in (4, 41, 66, 21, 8) " +
                " and det.id not in (select detail_id from et_barcode) ", DatabaseType.Online, out errmsg);
            if (!string.IsNullOrWhiteSpace(errmsg))
            {
                return new ABServiceRetObject(APIReturnCode.Error, errmsg);
            }
            // This check uses AbValidateData.IsNotValidDataSet rather than IsEmptyDataSet. When it
            // fires there is nothing to copy, and the reply is OK with an empty message.
            if (AbValidateData.IsNotValidDataSet(dsTemp))
            {
                return new ABServiceRetObject(APIReturnCode.OK, "");
            }
            foreach (DataRow dr in dsTemp.Tables[0].Rows)
            {
                // The 26 column names and values are matched by position. Each row gets a new Guid
                // id, now() for updated_at, sync_state 0 and an empty user_barcode. Single quotes
                // in the barcode are doubled, and vdate is formatted MM/dd/yyyy with the invariant
                // culture and wrapped in # delimiters.
                FABDataService.ExecuteMisc(apiEData, " INSERT INTO et_barcode " +
                " (id,updated_at,enterprise_id,company_id,vid,detail_id,vtype,barcode,item_id," +
                    "attrib_id_1,attrib_id_2,attrib_id_3,attrib_id_4,attrib_id_5,qty,sales_rate," +
                    "garment_item_type,sync_state,user_barcode,mrp,wholesale_rate,vdate,markup_per,ri_tag, pack_qty, gpack_qty) " +
                " VALUES('" + Guid.NewGuid() + "',now(),'" +
                            dr["enterprise_id"] + "','" + dr["company_id"] + "','" + dr["vid"] + "','" + dr["id"] + "'," +
                            ABConvert.ToInt32(dr["vtype"]) + ",'" + ABConvert.ToString(dr["barcode"]).Replace("'", "''") + "','" + dr["item_id"] + "'," +
                            "'" + ABConvert.ToString(dr["attribute1_id"]) + "'," +
                            "'" + ABConvert.ToString(dr["attribute2_id"]) + "'," +
                            "'" + ABConvert.ToString(dr["attribute3_id"]) + "'," +
                            "'" + ABConvert.ToString(dr["attribute4_id"]) + "'," +
                            "'" + ABConvert.ToString(dr["attribute5_id"]) + "', " +
                            ABConvert.ToDouble(dr["qty"]) + "," +
                            "" + ABConvert.ToDouble(dr["sales_rate"]) + "," + ABConvert.ToInt32(dr["garment_item_type"]) + "," +
                            "0,''," + ABConvert.ToDouble(dr["mrp"]) + "," + ABConvert.ToDouble(dr["wholesale_rate"]) + "," +
                            "#" + ABConvert.ToDateTime(dr["vdate"]).ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "#," + ABConvert.ToDouble(dr["markup_percentage"]) +
                            "," + ABConvert.ToInt32(dr["ri_tag"]) + "," + ABConvert.ToDouble(dr["pack_qty"]) + "," + ABConvert.ToDouble(dr["gpack_qty"]) + ")", DatabaseType.Online);

            }

            // The OK reply is sent once every selected row has been passed to ExecuteMisc.
            return AbGeneralFunction.ReturnOK(retObject);
        }
        #endregion

    }
}
