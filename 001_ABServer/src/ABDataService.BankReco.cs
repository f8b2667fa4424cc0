/*
 * Serves the budget allocation, bank reconciliation, bank statement, work order lookup and
 * outstanding adjustment calls of the data service. Most methods first get the caller's context
 * from APIExtendedData.GetExtendedData, return the preset error object when that yields null, and
 * scope their queries by ed.enterprise_id and ed.company_id. Reads go either through
 * FABDataService.GetMisc with SQL text built in the method, or through DataAccess.GetData with a
 * named query subtype and typed parameters. Results go back as DataTable JSON in JsonDataTable or
 * JsonDataTableExtn, or as a string in IDValue. Writes are queued as SetDataInfo entries and sent
 * with DataAccess.SetData, and exceptions are logged and returned as ExceptionOccurred with the
 * method name in the message.
 */
using ABGeneral;
using Newtonsoft.Json;
using StackExchange.Redis;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Mail;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel.Channels;
using System.Web;
using System.Security.Cryptography;
using System.Net.Http;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        /// <summary>
        /// Key : location_id, for_year, project_id, site_id
        /// Value : Deserialized DataTable
        /// Type : DataTable
        /// Use ABGeneral.ABConvert.JSonToDataTable to receive value.
        /// </summary>
        public ABGeneral.ABServiceRetObject GetBudgetAllocation(string location_id, int for_year, string project_id, string site_id)
        {
            string strError = "";
            // retObj starts as an ExceptionOccurred result. It is passed to GetExtendedData and
            // returned unchanged when that yields null; on success it is filled and handed to
            // ReturnOK.
            ABGeneral.ABServiceRetObject retObj = new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.ExceptionOccurred, "Error");
            try
            {
                APIExtendedData ed = APIExtendedData.GetExtendedData(retObj, false);
                if (ed == null)
                    return retObj;

                ABGeneral.AbIFinanceSetup financeSetup = ServerStatic.GetCompanyFinanceSetup(ed);
                // budget_exceed_control decides the shape of the result. GLLevel gives one row per
                // ledger, with twelve month columns and a total. ProjectLevel and SiteLevel give
                // one row per ledger group, with a single amount column.
                ABGeneral.ABBudgetExceedControl buget_exceed = financeSetup.budget_exceed_control;
                // The inventory setup is read only by the project and site branch, where it
                // decides whether site_id narrows the allocation rows.
                ABGeneral.AbIInventorySetup inventorySetup = ServerStatic.GetCompanyInventorySetup(ed);
                DataSet ds = null;
                if (buget_exceed == ABGeneral.ABBudgetExceedControl.GLLevel)
                {
                    // Lists ledgers whose group has main_parent_code '40000000' and whose
                    // check_budget flag is 1. ifnull makes a null flag count as 0, so those
                    // ledgers are left out.
                    ds = FABDataService.GetMisc(ed, "select l.id, l.name, l.code " +
                        " from mst_ledger l " +
                        " left outer join mst_ledger_group g on g.id = l.under_ledger_group_id " +
                        " where l.enterprise_id = '" + ed.enterprise_id + "' and l.company_id = '"
                        + ed.company_id + "' " +
                        " and g.main_parent_code in ('40000000') " +
                        " and ifnull(l.check_budget, 0) = 1 " +
                        " order by l.code ", DatabaseType.Online, out strError);

                    // When no ledger qualifies, a NoError result with an empty message and no
                    // JsonDataTable is returned instead of an empty table.
                    if (ABConvert.IsEmptyDataSet(ds))
                        return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.NoError, "");

                    for (int c = 1; c <= 12; c++)
                    {
                        // The D2 format gives month01 to month12; for example c = 4 gives
                        // "month04". These are the same names that the allocation loop builds from
                        // each row's from_date month.
                        ds.Tables[0].Columns.Add("month" + c.ToString("D2"), typeof(double));
                    }
                    // total accumulates across every allocation row of the ledger, so it equals
                    // the sum of the month columns.
                    ds.Tables[0].Columns.Add("total", typeof(double));

                    string strCon = "";
                    // With multi location on, only the allocation rows of the given location_id
                    // branch are read. Otherwise the rows of every branch for for_year are summed
                    // together.
                    if (ServerStatic.GetCompanyGeneralSetup(ed).is_multi_location)
                    {
                        strCon += " and branch_id = '" + ABConvert.ToGuid(location_id) + "'";
                    }

                    // The allocation rows are filtered only by for_year and the optional branch
                    // condition; matching to ledgers happens in memory below.
                    DataSet ds1 = FABDataService.GetMisc(ed, "select * from con_budget_allocation where for_year = "
                        + for_year +
                        strCon, DatabaseType.Online, out strError);

                    // When no allocation row exists, the ledger list is still returned, with its
                    // month and total columns never assigned.
                    if (!AbValidateData.IsNotValidDataSet(ds1))
                    {
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            // A DataTable.Select expression picks the allocation rows whose gl_id
                            // equals this ledger's id, compared as text.
                            DataRow[] drs = ds1.Tables[0].Select("gl_id = '" + dr["id"] + "'");
                            if (drs != null && drs.Length > 0)
                            {
                                foreach (DataRow dr1 in drs)
                                {
                                    // Only the month of from_date is used, so an allocation row is
                                    // booked entirely in its starting month. For example, a
                                    // from_date of 15 April puts the whole amount in month04.
                                    string strField = "month" + ABConvert.ToDateTime(dr1["from_date"]).Month.ToString("D2");
                                    // Adds to the month column, so when two rows fall in the same
                                    // month both count in the month column and in total. For
                                    // example, rows of 100 and 50 in April give month04 = 150 and
                                    // total = 150.
                                    dr[strField] = ABConvert.ToDouble(dr[strField]) + ABConvert.ToDouble(dr1["amount"]);
                                    dr["total"] = ABConvert.ToDouble(dr["total"]) + ABConvert.ToDouble(dr1["amount"]);
                                }
                            }
                        }
                    }
                }
                else if (buget_exceed == ABGeneral.ABBudgetExceedControl.ProjectLevel
                    || buget_exceed == ABGeneral.ABBudgetExceedControl.SiteLevel)
                {
                    // In this branch the rows are distinct ledger groups, not ledgers. A group is
                    // kept when it has at least one ledger with check_budget and
                    // project_attribute_tracking both 1. The gl_id of an allocation row is later
                    // compared with the group id.
                    ds = FABDataService.GetMisc(ed, "select distinct g.id, g.name, g.code " +
                        " from mst_ledger l " +
                        " left outer join mst_ledger_group g on g.id = l.under_ledger_group_id " +
                        " where l.enterprise_id = '" + ed.enterprise_id + "' and l.company_id = '"
                        + ed.company_id + "' " +
                        " and g.main_parent_code in ('40000000') " +
                        " and ifnull(l.check_budget, 0) = 1 " +
                        " and ifnull(l.project_attribute_tracking, 0) = 1 " +
                        " order by g.code ", DatabaseType.Online, out strError);

                    if (ABConvert.IsEmptyDataSet(ds))
                        return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.NoError, "");

                    // There is one amount column per group here; this branch has no month split
                    // and no year filter.
                    ds.Tables[0].Columns.Add("amount", typeof(double));

                    string strCon = "";
                    // The project condition is always added. ifnull lets a null project_id in the
                    // table compare as an empty string.
                    strCon += " and ifnull(project_id, '') = '" + ABConvert.ToGuid(project_id) + "'";

                    // site_id narrows the rows only when site-level material cost tracking applies
                    // and budget control is SiteLevel. In every other case site_id is ignored, and
                    // rows from all sites of the project are candidates.
                    if (inventorySetup.IsApplicable(ABGeneral.AbProjectMaterialCostTracking.SiteLevel)
                        && buget_exceed == ABGeneral.ABBudgetExceedControl.SiteLevel)
                    {
                        strCon += " and ifnull(site_id, '') = '" + ABConvert.ToGuid(site_id) + "'";
                    }

                    // "where 1=1" lets each collected condition begin with " and".
                    DataSet ds1 = FABDataService.GetMisc(ed, "select * from con_budget_allocation where 1=1 "
                        + strCon, DatabaseType.Online, out strError);

                    if (!AbValidateData.IsNotValidDataSet(ds1))
                    {
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            DataRow[] drs = ds1.Tables[0].Select("gl_id = '" + dr["id"] + "'");
                            if (drs != null && drs.Length > 0)
                            {
                                // Only the first matching row's amount is copied, with no summing
                                // as in the GL branch. When several rows match, the row order of
                                // ds1 decides which amount is used.
                                dr["amount"] = ABConvert.ToDouble(drs[0]["amount"]);
                            }
                        }
                    }
                }

                // Both branches return the first table of ds serialized as JSON, which the caller
                // reads back with JSonToDataTable.
                retObj.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return ABGeneral.AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                // A fresh result replaces retObj, so nothing set before the exception reaches the
                // caller.
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.ExceptionOccurred, "API: GetBudgetAllocation" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Key : bank_gl_id,to_date,vid
        /// Value : Deserialized DataTable
        /// Type : Double
        /// Use ABGeneral.ABConvert.ToDouble(ABServiceRetObject.IDValue) to receive value.
        /// </summary>
        public ABServiceRetObject GetBankClearedBalance(string bank_gl_id, string to_date, string vid)
        {
            ABGeneral.ABServiceRetObject retObj = new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.ExceptionOccurred, "Error");

            try
            {
                APIExtendedData ed = APIExtendedData.GetExtendedData(retObj, false);
                if (ed == null)
                    return retObj;

                DataSet ds = null;
                string strError = string.Empty;
                // The named GetBankClearedBalance query gets enterprise, company, bank ledger,
                // to_date as a date and vid, in that order.
                ds = DataAccess.GetData(ed, DatabaseType.Online, DataAccess.GetQuerySubType.GetBankClearedBalance, out strError
                , new QueryParamML(ParamTypeML.Guid, ed.enterprise_id)
                , new QueryParamML(ParamTypeML.Guid, ed.company_id)
                , new QueryParamML(ParamTypeML.Guid, bank_gl_id)
                , new QueryParamML(ParamTypeML.Date, to_date)
                , new QueryParamML(ParamTypeML.Guid, vid)
                );
                // A non-empty strError ends the call with that text as the message, even when some
                // data came back.
                if (!string.IsNullOrWhiteSpace(strError))
                    return new ABServiceRetObject(APIReturnCode.ExceptionOccurred, strError);

                // When there are no rows, the result is NoError with "Data Not Exist" and IDValue
                // is left unset.
                if (ABConvert.IsEmptyDataSet(ds))
                    return new ABServiceRetObject(APIReturnCode.NoError, "Data Not Exist");

                // Only the first row's balance column is used. It is converted to double and
                // stored as text in IDValue.
                retObj.IDValue = ABConvert.ToDouble(ds.Tables[0].Rows[0]["balance"]).ToString();

                return ABGeneral.AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.ExceptionOccurred, "API: GetBankClearedBalance" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Key : bank_gl_id, from_date, to_date, pending_type, date_filter_on
        /// Value : Deserialized DataSet
        /// Type : DataTable
        /// Use ABGeneral.ABConvert.JSonToDataTable to receive value.
        /// </summary>
        public ABGeneral.ABServiceRetObject GetBankReconciliation(string bank_gl_id, string from_date, string to_date, int pending_type, int date_filter_on)
        {
            ABGeneral.ABServiceRetObject retObj = new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.ExceptionOccurred, "Error");

            try
            {
                APIExtendedData ed = APIExtendedData.GetExtendedData(retObj, false);
                if (ed == null)
                    return retObj;
                DataTable dt = null;
                // The empty last argument means no branch restriction; date_filter_on is passed
                // through unchanged.
                dt = FABDataService.GetBankReconciliation(ed, bank_gl_id, from_date, to_date, pending_type, date_filter_on, "");
                // A null table still goes through ReturnOK, with JsonDataTable left unset.
                if (dt != null)
                {
                    retObj.JsonDataTable = ABConvert.DataTableToJSon(dt);
                }

                return ABGeneral.AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.ExceptionOccurred, "API: GetBankReconciliation" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Unlike the other calls, this one reads no extended data here. It passes comapny_code,
        /// report_type and max_rec straight on and returns that result.
        /// </summary>
        public ABGeneral.ABServiceRetObject GetPowerBIReportData(string comapny_code, PowerBIReportType report_type, int max_rec)
        {
            return FABDataService.GetPowerBIReportData(comapny_code, report_type, max_rec);
        }

        /// <summary>
        /// KEY : project_id
        /// </summary>
        public ABServiceRetObject GetWorkOrderList(string project_id)
        {
            ABGeneral.ABServiceRetObject retObj = new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.ExceptionOccurred, "Error");
            try
            {
                APIExtendedData ed = APIExtendedData.GetExtendedData(retObj, false);
                if (ed == null)
                    return retObj;

                string strError = "";
                string con = "";
                // The project condition is added only when project_id converts to a non-empty
                // Guid. Otherwise every work order of the company is listed.
                if (ABConvert.ToGuid(project_id) != Guid.Empty)
                {
                    // The condition is spelled (w.project_id & '') in the data mode
                    // isMDBDataModeforService reports and with ifnull otherwise. Both forms filter
                    // on the same project value.
                    if (offlineparameters.isMDBDataModeforService())
                    {
                        con += " and (w.project_id & '') = '" + ABConvert.ToGuid(project_id) + "'";
                    }
                    else
                    {
                        con += " and ifnull(w.project_id, '') = '" + ABConvert.ToGuid(project_id) + "'";
                    }
                }

                // vtype limits tr_order to work orders. Rows are ordered by date and then by
                // number.
                DataSet ds = FABDataService.GetMisc(ed, "Select w.id, w.vno, w.vdate " +
                    " from tr_order w " +
                    " where w.enterprise_id = '" + ed.enterprise_id + "' and w.company_id = '" + ed.company_id + "' " +
                    " and w.vtype = " + (int)AbMenuMaster.WorkOrder +
                    con +
                    " order by w.vdate, w.vno ", DatabaseType.Online, out strError);

                // A missing or invalid data set gives a NoError result with no table.
                if (AbValidateData.IsNotValidDataSet(ds))
                    return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.NoError, "");

                retObj.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return ABGeneral.AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.ExceptionOccurred, "API: GetWorkOrderList" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Key : work_order_id: tr_order.id
        /// vid : Current Tr_project_boq.id
        /// id : tr_order_detail.id
        /// item_code, item_name
        /// </summary>
        public ABServiceRetObject GetWorkOrderDetail(string work_order_id, string vid)
        {
            // This guard runs before any context lookup and reports a bad work_order_id as
            // ExceptionOccurred, not as InvalidInput.
            if (ABConvert.ToGuid(work_order_id) == Guid.Empty)
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.ExceptionOccurred, "Invalid input: work_order_id");

            ABGeneral.ABServiceRetObject retObj = new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.ExceptionOccurred, "Error");
            try
            {
                APIExtendedData ed = APIExtendedData.GetExtendedData(retObj, false);
                if (ed == null)
                    return retObj;

                string strError = "";
                // Lists the lines of one work order whose item type is Service or None. The type
                // test in the WHERE clause also drops lines with no matching item despite the left
                // join. The NOT IN subquery hides lines already linked by any other project BOQ
                // row. Because the BOQ row whose id is vid is excluded from that subquery, lines
                // linked by the BOQ row in vid stay selectable.
                DataSet ds = FABDataService.GetMisc(ed, "Select det.id, mst_item.name as item_name, mst_item.code as item_code, det.qty, " +
                    " ext_det.site_id, mst_work_site.name as site_name " +
                    " from tr_order_detail det " +
                    " left outer join tr_document_extin_detail ext_det on ext_det.id = det.id " +
                    " left outer join mst_item on mst_item.id = det.item_id " +
                    " left outer join mst_work_site on mst_work_site.id = ext_det.site_id " +
                    " where det.enterprise_id = '" + ed.enterprise_id + "' and det.company_id = '" + ed.company_id + "' " +
                    " and det.vid = '" + ABConvert.ToGuid(work_order_id) + "' " +
                    " and mst_item.type in (" + (int)ABGeneral.AbItemType.Service + ", " + (int)ABGeneral.AbItemType.None + ") " +
                    " and det.id not in (select work_order_detail_id from tr_project_boq where id <> '" + ABConvert.ToGuid(vid) + "') " +//*** Don't select existing item
                    " order by item_name ", DatabaseType.Online, out strError);

                // A missing or invalid data set gives a NoError result with no table.
                if (AbValidateData.IsNotValidDataSet(ds))
                    return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.NoError, "");

                retObj.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return ABGeneral.AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.ExceptionOccurred, "API: GetWorkOrderDetail" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Key : work_order_id: tr_order.id
        /// </summary>
        public ABServiceRetObject GetWorkActivityList(string work_order_id, string site_id)
        {
            ABGeneral.ABServiceRetObject retObj = new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.ExceptionOccurred, "Error");
            try
            {
                APIExtendedData ed = APIExtendedData.GetExtendedData(retObj, false);
                if (ed == null)
                    return retObj;

                string strError = "";
                string con = "";
                // The site condition follows the same pattern as the project filter in
                // GetWorkOrderList: it applies only to a non-empty Guid, with a separate spelling
                // per data mode.
                if (ABConvert.ToGuid(site_id) != Guid.Empty)
                {
                    if (offlineparameters.isMDBDataModeforService())
                    {
                        con += " and (wo_ext_det.site_id & '') = '" + ABConvert.ToGuid(site_id) + "'";
                    }
                    else
                    {
                        con += " and ifnull(wo_ext_det.site_id, '') = '" + ABConvert.ToGuid(site_id) + "'";
                    }
                }

                // Activities come from the extension detail rows of the work order that have a
                // project_activity_id. There is no distinct, so an activity used on several lines
                // appears once per line.
                DataSet ds = FABDataService.GetMisc(ed, "Select mst_activity.id, mst_activity.name, mst_activity.code " +
                " from tr_document_extin_detail wo_ext_det " +
                " left outer join mst_work_activity mst_activity on mst_activity.id = wo_ext_det.project_activity_id " +
                " where wo_ext_det.enterprise_id = '" + ed.enterprise_id + "' and wo_ext_det.company_id = '" + ed.company_id + "' " +
                " and wo_ext_det.vid = '" + ABConvert.ToGuid(work_order_id) + "'" +
                con +
                " and wo_ext_det.project_activity_id is not null " +
                " order by mst_activity.name ", DatabaseType.Online, out strError);

                // A missing or invalid data set gives a NoError result with no table.
                if (AbValidateData.IsNotValidDataSet(ds))
                    return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.NoError, "");

                retObj.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return ABGeneral.AbGeneralFunction.ReturnOK(retObj);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.ExceptionOccurred, "API: GetWorkActivityList" + Environment.NewLine + ex.Message.ToString());
            }
        }

        public ABGeneral.ABServiceRetObject GetWorkSiteList(string project_id, string work_order_id)
        {
            ABGeneral.ABServiceRetObject retObj = new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.ExceptionOccurred, "Error");

            try
            {
                APIExtendedData ed = APIExtendedData.GetExtendedData(retObj, false);
                if (ed == null)
                    return retObj;

                string strError = "";
                string strCon = "";
                // Both filters are optional. With neither, every ProjectBuilder site of the
                // company is listed.
                if (ABConvert.ToGuid(project_id) != Guid.Empty)
                {
                    strCon += " and s.project_id = '" + ABConvert.ToGuid(project_id) + "'";
                }
                if (ABConvert.ToGuid(work_order_id) != Guid.Empty)
                {
                    // Keeps only the sites named on the work order's extension detail lines,
                    // within the same enterprise and company.
                    strCon += " and s.id in (select site_id from tr_document_extin_detail where enterprise_id = '" + ed.enterprise_id + "' and company_id = '" + ed.company_id + "' and vid = '" + ABConvert.ToGuid(work_order_id) + "' and site_id is not null)  ";
                }
                // master_type limits mst_work_site to ProjectBuilder entries.
                DataSet ds = FABDataService.GetMisc(ed, "Select s.id, s.name, s.code " +
                    " from mst_work_site s " +
                    " where s.enterprise_id = '" + ed.enterprise_id + "' and s.company_id = '" + ed.company_id + "' " +
                    " and s.master_type = " + (int)ABGeneral.AbMenuMaster.ProjectBuilder +
                    strCon +
                    " order by s.name ", DatabaseType.Online, out strError);

                // A missing or invalid data set gives a NoError result with no table.
                if (AbValidateData.IsNotValidDataSet(ds))
                    return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.NoError, "");

                retObj.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return ABGeneral.AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.ExceptionOccurred, "API: GetWorkSiteList" + Environment.NewLine + ex.Message.ToString());
            }
        }

        public ABGeneral.ABServiceRetObject GetBankReconciliationWithStatement(string bank_gl_id, string branch_id,
            string from_date, string to_date, int pending_type)
        {
            ABGeneral.ABServiceRetObject retObj = new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.ExceptionOccurred, "Error");

            try
            {
                APIExtendedData ed = APIExtendedData.GetExtendedData(retObj, false);
                if (ed == null)
                    return retObj;

                //bank_gl_id : string
                //from_date: DateTime dd-MMM-yyyy
                //to_date: DateTime dd-MMM-yyyy
                //pending_type : 0-ReconciledTransactions,1-PendingTransactions,2-BothTransactions

                if (branch_id == null)
                    branch_id = "";

                DataTable dt = null;
                // The book side comes from GetBankReconciliation with date_filter_on fixed at 0
                // and the branch passed through. The code relies on the table having SNO and
                // bank_statement_id columns.
                dt = FABDataService.GetBankReconciliation(ed, bank_gl_id, from_date, to_date, pending_type, 0, branch_id);
                if (dt != null)
                {
                    // SNO numbers the book rows 1, 2, 3 and so on in table order. The statement
                    // lines below copy these numbers so that the two tables can be paired.
                    int v = 1;
                    foreach (DataRow r in dt.Rows)
                    {
                        r["SNO"] = v;
                        v++;
                    }

                    retObj.JsonDataTable = ABConvert.DataTableToJSon(dt);
                }


                DataSet ds = null;
                string strError = string.Empty;
                string strCon = "";
                // pending_type 0 keeps statement lines that some et_transaction_master row of the
                // company points to through bank_statement_id. Type 1 keeps the lines that no such
                // row points to. Type 2, or any other value, adds no condition, so both kinds are
                // returned.
                if (pending_type == 0)//0-ReconciledTransactions
                {
                    strCon = strCon + " And b.id in (select bank_statement_id from et_transaction_master " +
                                                  "where company_id = '" + ed.company_id + "' and bank_statement_id is not null) ";
                }
                else if (pending_type == 1)//1-PendingTransactions
                {
                    strCon = strCon + " And b.id not in (select bank_statement_id from et_transaction_master " +
                                                      "where company_id = '" + ed.company_id + "' and bank_statement_id is not null) ";

                }

                // A null branch_id was turned into "" above, so both null and empty skip the
                // branch condition.
                if (branch_id != "")
                {
                    strCon = strCon + " And b.branch_id='" + ABConvert.ToGuid(branch_id) + "'";
                }

                // The GetBankStatement query gets the collected conditions through a
                // ReplaceInQuery parameter, which puts them into the query text rather than
                // binding them as a value.
                ds = DataAccess.GetData(ed, DatabaseType.Online, DataAccess.GetQuerySubType.GetBankStatement, out strError
                , new QueryParamML(ParamTypeML.Guid, ed.enterprise_id)
                , new QueryParamML(ParamTypeML.Guid, ed.company_id)
                , new QueryParamML(ParamTypeML.Guid, bank_gl_id)
                , new QueryParamML(ParamTypeML.Date, from_date)
                , new QueryParamML(ParamTypeML.Date, to_date)
                , new QueryParamML(ParamTypeML.ReplaceInQuery, strCon)
                );
                // This check comes after JsonDataTable may already hold the book rows. The error
                // result is a new object, so those rows are dropped.
                if (!string.IsNullOrWhiteSpace(strError))
                    return new ABServiceRetObject(APIReturnCode.ExceptionOccurred, strError);

                if (!AbValidateData.IsNotValidDataSet(ds))
                {
                    foreach (DataRow r in ds.Tables[0].Rows)
                    {
                        if (dt != null)
                        {
                            // For each statement line, the book row whose bank_statement_id is the
                            // line's id is found, and its SNO is copied to ABSNo. For example, if
                            // book row 3 points to statement line X, line X gets ABSNo 3. Lines
                            // with no match keep the ABSNo value the query returned.
                            DataRow[] drs = dt.Select("bank_statement_id = '" + r["id"] + "'");
                            if (drs != null && drs.Length > 0)
                            {
                                r["ABSNo"] = drs[0]["SNO"];
                            }
                        }

                    }
                    // The statement lines go in JsonDataTableExtn, beside the book rows in
                    // JsonDataTable.
                    retObj.JsonDataTableExtn = ABConvert.DataTableToJSon(ds.Tables[0]);
                }

                return ABGeneral.AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.ExceptionOccurred, "API: GetBankReconciliationWithStatement" + Environment.NewLine + ex.Message.ToString());
            }
        }

        public ABGeneral.ABServiceRetObject DeleteBankStatementDetail(string id)//comma seprated id
        {
            ABGeneral.ABServiceRetObject retObj = new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.ExceptionOccurred, "Error");
            try
            {
                APIExtendedData ed = APIExtendedData.GetExtendedData(retObj, false);
                if (ed == null)
                    return retObj;

                // id holds comma-separated ids, and empty pieces are skipped. For example, "a,,b,"
                // gives two deletes. A null id throws at Split and ends in the catch.
                string[] SetOr = id.Split(',');
                foreach (string str in SetOr)
                {
                    if (str != "")
                    {
                        // Each id is deleted by its own ExecuteMisc call, limited to the caller's
                        // enterprise and company. ReturnOK follows once every piece has been sent.
                        FABDataService.ExecuteMisc(ed, "Delete from log_bank_statement where enterprise_id = '" + ed.enterprise_id + "' and company_id = '" + ed.company_id + "' and id = '" + ABConvert.ToGuid(str) + "'", DatabaseType.Online);
                    }
                }

                return ABGeneral.AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.ExceptionOccurred, "API: DeleteBankStatementDetail" + Environment.NewLine + ex.Message.ToString());
            }
        }

        public ABGeneral.ABServiceRetObject GetPendingBankStatement(string bank_gl_id, string branch_id,
            string from_date, string to_date)
        {
            ABGeneral.ABServiceRetObject retObj = new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.ExceptionOccurred, "Error");

            try
            {
                APIExtendedData ed = APIExtendedData.GetExtendedData(retObj, false);
                if (ed == null)
                    return retObj;

                //bank_gl_id : string
                //from_date: DateTime dd-MMM-yyyy
                //to_date: DateTime dd-MMM-yyyy
                //branch_id : string , This is same as Profit Center If multiple Profit Center deployment.

                if (branch_id == null)
                    branch_id = "";

                DataSet ds = null;
                string strError = string.Empty;
                string strCon = "";

                // The fixed condition keeps only statement lines that no et_transaction_master row
                // of the company points to. This matches pending_type 1 in
                // GetBankReconciliationWithStatement.
                strCon = strCon + " And b.id not in (select bank_statement_id from et_transaction_master " +
                                                  "where company_id = '" + ed.company_id + "' and bank_statement_id is not null) ";

                // A null branch_id was turned into "" above, so both null and empty skip the
                // branch condition.
                if (branch_id != "")
                {
                    strCon = strCon + " And b.branch_id='" + ABConvert.ToGuid(branch_id) + "'";
                }

                ds = DataAccess.GetData(ed, DatabaseType.Online, DataAccess.GetQuerySubType.GetBankStatement, out strError
                , new QueryParamML(ParamTypeML.Guid, ed.enterprise_id)
                , new QueryParamML(ParamTypeML.Guid, ed.company_id)
                , new QueryParamML(ParamTypeML.Guid, bank_gl_id)
                , new QueryParamML(ParamTypeML.Date, from_date)
                , new QueryParamML(ParamTypeML.Date, to_date)
                , new QueryParamML(ParamTypeML.ReplaceInQuery, strCon)
                );
                // A non-empty strError returns that text as an ExceptionOccurred result.
                if (!string.IsNullOrWhiteSpace(strError))
                    return new ABServiceRetObject(APIReturnCode.ExceptionOccurred, strError);

                // When no lines are found, the result is still OK, with JsonDataTable left unset.
                if (!AbValidateData.IsNotValidDataSet(ds))
                {
                    retObj.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                }


                return ABGeneral.AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.ExceptionOccurred, "API: GetPendingBankStatement" + Environment.NewLine + ex.Message.ToString());
            }
        }

        public ABServiceRetObject UnadjustAllOutstanding(string party_id, bool unadjust_for_specific_period, string from_date)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.ExceptionOccurred, "Error");

            // Both input checks run before any context lookup. from_date must be non-null even
            // when unadjust_for_specific_period is false and the date is not used.
            if (!AbValidateData.IsValidGUID(party_id))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : party_id");
            }

            string strError = "";
            if (from_date == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : from_date");
            }

            List<SetDataInfo> lstSInfo = new List<SetDataInfo>();
            try
            {
                APIExtendedData ed = APIExtendedData.GetExtendedData(retObj, false);
                if (ed == null)
                    return retObj;

                // Calls that change data stop here with SubscriptionExpired when the subscription
                // check fails.
                if (FABDataService.IsSubscriptionExpired(ed))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                //------ GET Main Account
                DataSet dsParty = FABDataService.GetMisc(ed,
                        "select under_party_id from mst_party where enterprise_id = '" + ed.enterprise_id + "' and company_id = '" + ed.company_id + "' and id = '" + party_id + "'",
                        DatabaseType.Online, out strError);

                // When the party row's under_party_id passes IsValidGUID, party_id is replaced by
                // it, so the delete and transfer run on the parent account. For example, a
                // sub-account P2 under P1 is processed as P1. Otherwise party_id stays as given.
                string strIsMainAccount = Guid.Empty.ToString();
                if (!AbValidateData.IsNotValidDataSet(dsParty))
                    strIsMainAccount = ABConvert.ToString(dsParty.Tables[0].Rows[0]["under_party_id"]);

                if (AbValidateData.IsValidGUID(strIsMainAccount))
                    party_id = strIsMainAccount;


                // The period flag picks the delete that takes from_date or the one for all
                // outstanding of the party. The transfer below follows the same choice.
                if (unadjust_for_specific_period == true)
                {
                    lstSInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteAllOutstandingAfterPeriod
                        , new QueryParamML(ParamTypeML.Guid, ed.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, ed.company_id)
                        , new QueryParamML(ParamTypeML.Guid, party_id)
                        , new QueryParamML(ParamTypeML.Date, from_date)));
                }
                else
                {
                    lstSInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteAllOutstanding
                        , new QueryParamML(ParamTypeML.Guid, ed.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, ed.company_id)
                        , new QueryParamML(ParamTypeML.Guid, party_id)));
                }

                // The deletes are committed as their own batch before the transfer runs, so the
                // transfer rebuilds from a cleared state; a failure in the transfer leaves the
                // outstanding deleted. A failed delete is returned and the transfer is not run.
                retObj = DataAccess.SetData(ed, lstSInfo);
                if (retObj.ReturnCode != APIReturnCode.OK)
                    return retObj;
                // The list is cleared so the second SetData call carries only the transfer entry.
                lstSInfo.Clear();

                if (unadjust_for_specific_period == true)
                {
                    lstSInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.TransferTransactionInOutstandingForPeriod
                        , new QueryParamML(ParamTypeML.Guid, ed.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, ed.company_id)
                        , new QueryParamML(ParamTypeML.Guid, party_id)
                        , new QueryParamML(ParamTypeML.Date, from_date)));
                }
                else
                {
                    lstSInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.TransferTransactionInOutstanding
                        , new QueryParamML(ParamTypeML.Guid, ed.enterprise_id)
                        , new QueryParamML(ParamTypeML.Guid, ed.company_id)
                        , new QueryParamML(ParamTypeML.Guid, party_id)));
                }

                // The result of the second SetData is returned.
                return DataAccess.SetData(ed, lstSInfo);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                // The catch replaces retObj, and the shared return below sends it back.
                retObj = new ABServiceRetObject(APIReturnCode.ExceptionOccurred, "API: UnadjustAllOutstanding " + Environment.NewLine + ex.Message.ToString());
            }
            return retObj;
        }

        public ABServiceRetObject SaveAdhocAdjustmentSelectedBill(ABGeneral.ABAdhocAdjustmentSelectedBill info)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.ExceptionOccurred, "Error");

            // The three input checks run before any context lookup. An empty selected_ids list is
            // rejected as well as a null one.
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : info");
            }
            if (info.selected_ids == null || info.selected_ids.Count <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : info.debit_bills");
            }
            if (!AbValidateData.IsValidGUID(info.party_id))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : info.party_id");
            }

            List<SetDataInfo> lstSInfo = new List<SetDataInfo>();
            try
            {
                APIExtendedData ed = APIExtendedData.GetExtendedData(retObj, false);
                if (ed == null)
                    return retObj;

                if (FABDataService.IsSubscriptionExpired(ed))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                // One SetDataInfo is queued per selected id. For a Payment, the ReplaceInQuery
                // text matches on vid; otherwise it matches on bill_id. For example, a Payment
                // with id X adds " and vid = 'X'". Duplicate ids queue duplicate entries.
                foreach (string strId in info.selected_ids)
                {
                    lstSInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveAdhocAdjustmentSelectedBill
                    , new QueryParamML(ParamTypeML.Guid, ed.enterprise_id)
                    , new QueryParamML(ParamTypeML.Guid, ed.company_id)
                    , new QueryParamML(ParamTypeML.Guid, info.party_id)
                    , new QueryParamML(ParamTypeML.ReplaceInQuery, (info.bill_payment == AbUnadjustBillPayment.Payment ? " and vid = '" + ABConvert.ToGuid(strId) + "'" : " and bill_id = '" + ABConvert.ToGuid(strId) + "'"))
                    ));
                }

                // All queued entries go to DataAccess.SetData in one call, and its result is
                // returned as is.
                return DataAccess.SetData(ed, lstSInfo);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                retObj = new ABServiceRetObject(APIReturnCode.ExceptionOccurred, "API: SaveAdhocAdjustmentSelectedBill " + Environment.NewLine + ex.Message.ToString());
            }
            return retObj;
        }
    }
}
