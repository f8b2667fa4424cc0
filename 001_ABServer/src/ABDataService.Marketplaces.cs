/*
 * Exposes project tracking and marketplace integration operations on the data service. Most
 * methods first resolve the caller context with APIExtendedData.GetExtendedData and return the
 * prefilled Failed result when that yields null. They then delegate to the Vinculum, Shopify,
 * WooCommerce or Amazon integration classes. The Amazon batch operations, the Shopify legacy save
 * and the WooCommerce callbacks pass their arguments straight through without resolving a context
 * here. GetProjectTracking and the EasyEcom pull do their own work: the first builds SQL from
 * escaped inputs, and the second queues every write and runs them together in one
 * DataAccess.SetData call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

using ABGeneral;
using ABServer;
using MySql.Data.MySqlClient;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        #region Project Tracking

        /// <summary>
        /// Get Project Tracking Information.
        /// <para>Project ID, Site ID: required </para>
        /// </summary>
        public ABServiceRetObject GetProjectTracking(string project_id, string site_id)
        {
            // This default Failed/"Error" object is what the caller gets back unchanged if no
            // context can be resolved, so success always has to be set explicitly later through
            // AbGeneralFunction.ReturnOK.
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Failed, "Error");
            APIExtendedData ExtendedData = APIExtendedData.GetExtendedData(retObject, false);
            if (ExtendedData == null)
                return retObject;

            // Null arguments become empty strings before escaping because both values are
            // concatenated directly into the SQL text of every query below.
            project_id = MySqlHelper.EscapeString(project_id ?? "");
            site_id = MySqlHelper.EscapeString(site_id ?? "");

            // The company's inventory setup is read once here and used only to decide whether
            // completion and task figures are filtered by site.
            AbIInventorySetup setup = ServerStatic.GetCompanyInventorySetup(ExtendedData);

            string ModifiedErrorMessage;
            // Reads the project's stage first; if no row comes back, the project id is rejected
            // before any tracking query runs.
            DataSet StageData = FABDataService.GetMisc(ExtendedData,
                "select stage from mst_work_project where enterprise_id = '" + ExtendedData.enterprise_id + "' and company_id = '" + ExtendedData.company_id +
                "' and id = '" + project_id + "'", DatabaseType.Online, out ModifiedErrorMessage, true);

            if (AbValidateData.IsNotValidDataSet(StageData))
                return new ABServiceRetObject(APIReturnCode.Failed, "Invalid Project ID");

            string ACondition = "";
            // The stage value is compared as an integer against the Project option. When it
            // matches, only stages tied to this project are listed, for example id P1 gives "and
            // ifnull(s.project_id, '') = 'P1'". In any other stage only generic stages with no
            // project_id are listed.
            if (ABConvert.ToInt32(StageData.Tables[0].Rows[0]["stage"]) == AbProjectStageOption.Project.GetHashCode())
                ACondition += " and ifnull(s.project_id, '') = '" + project_id + "'";
            else
                ACondition += " and ifnull(s.project_id, '') = ''";

            string Condition = "";
            // The site filter is added only when the setup tracks material cost by site. Otherwise
            // site_id is ignored and completed quantities and task counts are totalled across all
            // sites.
            if(setup.IsApplicable(AbProjectMaterialCostTracking.Site))
                Condition += " and ifnull(site_id, '') = '" + site_id + "'";

            // Returns one row per stage and activity, in stage sequence. The left outer join keeps
            // stages with no activities, and those rows have null activity columns. Three
            // correlated subqueries give the summed completed quantity, the number of tasks still
            // in Saved status and the number of Closed tasks for each pair. The same site
            // Condition goes into each subquery.
            DataSet data = FABDataService.GetMisc(ExtendedData,
                "select s.id as stage_id, s.name as stage_name, act.id as activity_id, act.name as activity_name, " +
                " (select sum(qty) from tr_project_activity_complete where project_id = '" + project_id + "' and stage_id = s.id " +
                "and activity_id = act.id " + Condition + ") as activity_completed, " +
                " (select count(*) from abcrm_tr_task where ifnull(project_id, '') = '" + project_id + "' and ifnull(stage_id, '') = s.id and " +
                "ifnull(activity_id, '') = act.id " + Condition + " and status = " + ABTaskStatus.Saved.GetHashCode() + ") as pending_task_count, " +
                " (select count(*) from abcrm_tr_task where ifnull(project_id, '') = '" + project_id + "' and ifnull(stage_id, '') = s.id " +
                "and ifnull(activity_id, '') = act.id " + Condition + " and status = " + ABTaskStatus.Closed.GetHashCode() + ") as completed_task_count " +
                " from mst_work_project_stage s " +
                " left outer join mst_work_activity act on act.stage_id = s.id " +
                " where s.enterprise_id = '" + ExtendedData.enterprise_id + "' and s.company_id = '" + ExtendedData.company_id + "'" + ACondition + " order by s.sequence", DatabaseType.Online, out ModifiedErrorMessage, true);

            // A project with no matching stages is still a success; JsonDataTable is simply left
            // unset.
            if (AbValidateData.IsNotValidDataSet(data))
                return AbGeneralFunction.ReturnOK(retObject);

            // The stage/activity summary goes in JsonDataTable, and the dated completion entries
            // go in JsonDataTableExtn, so callers read the two tables from separate fields.
            retObject.JsonDataTable = ABConvert.DataTableToJSon(data.Tables[0]);

            // StageData is reused to hold the completion history in date order, filtered by
            // project and, when applicable, by site. An empty history leaves JsonDataTableExtn
            // unset, but the call still returns OK.
            StageData = FABDataService.GetMisc(ExtendedData, "select stage_id, activity_id, vdate, qty, remark " +
                " from tr_project_activity_complete c " +
                " where c.enterprise_id = '" + ExtendedData.enterprise_id + "' and c.company_id = '" + ExtendedData.company_id +
                "' and c.project_id = '" + project_id + "' " + Condition + " order by vdate ", DatabaseType.Online, out ModifiedErrorMessage, true);

            if (!AbValidateData.IsNotValidDataSet(StageData))
                retObject.JsonDataTableExtn = ABConvert.DataTableToJSon(StageData.Tables[0]);

            return AbGeneralFunction.ReturnOK(retObject);
        }
        #endregion


        #region Vinculum Integration Service

        /// <summary>
        /// Like the other context-resolving wrappers, this returns the default Failed object when
        /// the caller context is missing; otherwise the integration's own result is returned as is.
        /// </summary>
        public ABServiceRetObject GetVinculumPendingInvoiceForProcess()
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Failed, "Error");

            APIExtendedData ExtendedData = APIExtendedData.GetExtendedData(retObject, false);
            if (ExtendedData == null)
                return retObject;

            return ABVinculumIntegration.GetPendingInvoice(ExtendedData);
        }

        public ABServiceRetObject ClearVinculumInvoice(List<string> lstInvoice)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Failed, "Error");
            APIExtendedData ExtendedData = APIExtendedData.GetExtendedData(retObject, false);
            if (ExtendedData == null)
                return retObject;

            return ABVinculumIntegration.ClearVinculumInvoice(ExtendedData, lstInvoice);
        }
      
        #endregion

        #region ShopifyClear
        /// <summary>
        /// The list of order identifiers is handed over unchanged; how they are cleared is decided
        /// inside ABShopifyIntegration.
        /// </summary>
        public ABServiceRetObject ClearShopifyOrder(List<string> lstOrder)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Failed, "Error");
            APIExtendedData ExtendedData = APIExtendedData.GetExtendedData(retObject, false);
            if (ExtendedData == null)
                return retObject;

            return ABShopifyIntegration.ClearShopifyOrder(ExtendedData, lstOrder);
        }
        #endregion

        #region Shopify

        /// <summary>
        /// counter_id, shop_name and the save_for menu value pass unchanged to SaveOrderOrInvoice,
        /// which receives the resolved context along with them.
        /// </summary>
        public ABServiceRetObject SaveShopifyOrder(string counter_id, string shop_name, List<string> lstOrder, AbMenuMaster save_for)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Failed, "Error");
            APIExtendedData ExtendedData = APIExtendedData.GetExtendedData(retObject, false);
            if (ExtendedData == null)
                return retObject;

            return ABShopifyIntegration.SaveOrderOrInvoice(ExtendedData, counter_id, shop_name, lstOrder, save_for);
        }
        public ABServiceRetObject SaveVinculumInvoice(string branch_id, List<string> lstInvoice)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Failed, "Error");
            APIExtendedData ExtendedData = APIExtendedData.GetExtendedData(retObject, false);
            if (ExtendedData == null)
                return retObject;

            return ABVinculumIntegration.SaveInvoice(ExtendedData, branch_id, lstInvoice);
        }
        /// <summary>
        /// No caller context is resolved here; the detail list goes straight to the integration
        /// method.
        /// </summary>
        public ABServiceRetObject SaveShopifyOrderOld(List<AbIPOSOrder> lstDetail)
        {
            return ABShopifyIntegration.SaveShopifyOrderOld(lstDetail);
        }

        #endregion

        #region WooCommerce

        /// <summary>
        /// Only logs the raw webhook payload under the "WooCom" category and returns an empty
        /// string; no order is parsed or saved in this method.
        /// </summary>
        public string ABWooComNewOrderWebhook(string input)
        {
            ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), input, "WooCom");
            return "";
        }
        /// <summary>
        /// The created_at bounds are passed as strings exactly as received; any parsing happens in
        /// DownloadOrder.
        /// </summary>
        public ABServiceRetObject PullOrderFromWooCommerce(string shop_name, string created_at_min, string created_at_max)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Failed, "Error");
            APIExtendedData ExtendedData = APIExtendedData.GetExtendedData(retObject, false);
            if (ExtendedData == null)
                return retObject;

            return ABWooCommerceIntegration.DownloadOrder(ExtendedData, shop_name, created_at_min, created_at_max);
        }
        #endregion



        #region PULL easyecom ORDER ON INTERVAL

        /// <summary>
        /// Fetches EasyEcom orders for a date window and replaces the stored orders for that
        /// window. Nothing is written until every response has been checked, because all queries
        /// are collected first and executed together at the end.
        /// </summary>
        public ABServiceRetObject PulleShopOrderFromEasycom(string created_at_min, string created_at_max)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Failed, "Error");
            APIExtendedData ExtendedData = APIExtendedData.GetExtendedData(retObject, false);
            if (ExtendedData == null)
                return retObject;

            string ModifiedErrorMessage;
            // A non-empty error message from the setup lookup counts as failure even if a setup
            // object was returned, and that message is passed back to the caller.
            var Setup = ABGSPIntegrationService.EasyEcom.GetSetup(ExtendedData, out ModifiedErrorMessage);
            if (!string.IsNullOrWhiteSpace(ModifiedErrorMessage))
            {
                return new ABServiceRetObject(APIReturnCode.Failed, ModifiedErrorMessage);
            }

            // Any return code other than Success stops the pull, and the integration's message is
            // returned as the failure text.
            var integrationRetObject = Integration.EasyEcomIntegration.GetOrder(Setup, created_at_min, created_at_max, false);
            if (integrationRetObject.ReturnCode != Integration.IntegrationReturnCode.Success)
            {
                return new ABServiceRetObject(APIReturnCode.Failed, integrationRetObject.Message);
            }

            // The integration result's JsonDataTable is read as a list of JSON strings, each one a
            // separate response body. A null or empty list is reported as a failure rather than as
            // zero orders.
            var lstResponse = ABConvert.JsonToClass(typeof(List<string>), integrationRetObject.JsonDataTable) as List<string>;
            if (lstResponse == null || lstResponse.Count <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.Failed, "lstResponse is null");
            }

            #region Save Order



            List<SetDataInfo> lstQuery = new List<SetDataInfo>();
            // This fixed shop name scopes the delete below, so that only orders previously stored
            // under "EasyEcom" in this window are removed.
            string ShopName = "EasyEcom";


            // The delete for the same enterprise, company, shop and created_at window is queued
            // first. That way it runs ahead of whatever SaveShopifyOrder adds to lstQuery, and
            // re-pulling a window does not duplicate the orders.
            lstQuery.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteShopifyOrder,
                        new QueryParamML(ParamTypeML.Guid, ExtendedData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, ExtendedData.company_id),
                        new QueryParamML(ParamTypeML.String, ShopName),
                        new QueryParamML(ParamTypeML.Date, created_at_min),
                        new QueryParamML(ParamTypeML.Date, created_at_max)
                        ));


            // Every response must contain data.orders. If any one is missing, the method returns
            // before SetData runs, so the queued delete and all earlier inserts are discarded and
            // nothing is written.
            foreach (var orders in lstResponse)
            {
                dynamic resp = Integration.IntegrationConvert.JsonToDynamicObject(orders);
                if (resp == null)
                {
                    return new ABServiceRetObject(APIReturnCode.Failed, "result is null");
                }

                if (resp.data == null)
                {
                    return new ABServiceRetObject(APIReturnCode.Failed, "result.data is null");
                }

                if (resp.data.orders == null)
                {
                    return new ABServiceRetObject(APIReturnCode.Failed, "result.data.orders is null");
                }

                // The order collection is passed as a dynamic value together with the shared query
                // list, so the resulting writes join the same batch.
                FABDataService.SaveShopifyOrder(ExtendedData, resp.data.orders, lstQuery);
            }

            // The batch result, success or failure, becomes the method's return value with no
            // further wrapping.
            var res = DataAccess.SetData(ExtendedData, lstQuery);

            #endregion


            return res;
        }
        #endregion

        /// <summary>
        /// This callback and WooCommerceFentemexIntergrationCallback at line 259 both forward to
        /// the same handler. Neither resolves the caller context.
        /// </summary>
        public ABServiceRetObject WooCommerceFentemexIntUICallback(string code, string hmac, string shop, string state, string timestamp)
        {
            return ABWooCommerceIntegration.FentemexIntergrationCallback(code, hmac, shop, state, timestamp);
        }

        public ABServiceRetObject SaveWooCommerceOrder(string counter_id, string shop_name, List<string> lstOrder, AbMenuMaster save_for)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Failed, "Error");
            APIExtendedData ExtendedData = APIExtendedData.GetExtendedData(retObject, false);
            if (ExtendedData == null)
                return retObject;

            // This mirrors SaveShopifyOrder: the resolved context and the unchanged arguments go
            // to the WooCommerce SaveOrderOrInvoice.
            return ABWooCommerceIntegration.SaveOrderOrInvoice(ExtendedData, counter_id, shop_name, lstOrder, save_for);
        }

        public ABServiceRetObject ClearWooCommerceOrder(List<string> lstOrder)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Failed, "Error");
            APIExtendedData ExtendedData = APIExtendedData.GetExtendedData(retObject, false);
            if (ExtendedData == null)
                return retObject;

            return ABWooCommerceIntegration.ClearWooCommerceOrder(ExtendedData, lstOrder);
        }

       public ABServiceRetObject WooCommerceFentemexIntergrationCallback(string code, string hmac, string shop, string state, string timestamp)
        {
            return ABWooCommerceIntegration.FentemexIntergrationCallback(code, hmac, shop, state, timestamp);
        }

        /// <summary>
        /// The pending_for menu value selects which pending set the integration returns; it is
        /// passed through without checks.
        /// </summary>
        public ABServiceRetObject GetWooCommercePendingOrderForProcess(AbMenuMaster pending_for)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Failed, "Error");
            APIExtendedData ExtendedData = APIExtendedData.GetExtendedData(retObject, false);
            if (ExtendedData == null)
                return retObject;

            return ABWooCommerceIntegration.GetPendingOrder(ExtendedData,pending_for);
        }
        #region amazon Integration
        /// <summary>
        /// This scheduled request takes no arguments and resolves no caller context here, unlike
        /// the manual ReportRequest path below.
        /// </summary>
        public ABServiceRetObject AmazonScheduleReportRequest()
        {

            return ABAmazonIntegration.AmazonScheduleReportRequest();

        }

        /// <summary>
        /// report_type and the date strings go unchanged to ReportRequest, together with the
        /// resolved context.
        /// </summary>
        public ABServiceRetObject AmazonReportRequestManual(Integration.AmazonIntegration.AmazonReportRequestMode report_type, string from_date, string to_date)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Failed, "Error");
            APIExtendedData ExtendedData = APIExtendedData.GetExtendedData(retObject, false);
            if (ExtendedData == null)
                return retObject;

            return ABAmazonIntegration.ReportRequest(ExtendedData, report_type, from_date, to_date);
        }

        public ABServiceRetObject AmazonGetPendingReportRequest()
        {

            return ABAmazonIntegration.AmazonGetPendingReportRequest();

        }

        public ABServiceRetObject AmazonGetReportManual(string request_id)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Failed, "Error");
            APIExtendedData ExtendedData = APIExtendedData.GetExtendedData(retObject, false);
            if (ExtendedData == null)
                return retObject;

            // The manual fetch always asks for the Settlement report mode, whatever type the
            // request_id was created for.
            return ABAmazonIntegration.GetReport(ExtendedData, Integration.AmazonIntegration.AmazonReportRequestMode.Settlement, request_id);
        }

        /// <summary>
        /// From here down to AmazonInvoiceDetail, most Amazon methods pass their arguments directly
        /// to ABAmazonIntegration without resolving ExtendedData in this class.
        /// </summary>
        public ABServiceRetObject AmazonGetPendingSettlement(AbECommerceVendorType vendor_type)
        {
            return ABAmazonIntegration.AmazonGetPendingSettlement(vendor_type);
        }
        public ABServiceRetObject AmazonGenerateMarketPlacePaymentVoucher(string location_id, string cash_bank_gl_id, List<string> lstDetail)
        {
            return ABAmazonIntegration.AmazonGenerateMarketPlacePaymentVoucher(location_id, cash_bank_gl_id, lstDetail);
        }
        public ABServiceRetObject AmazonDeleteMarketPlacePaymentVoucher(List<string> lstDetail)
        {
            return ABAmazonIntegration.AmazonDeleteMarketPlacePaymentVoucher(lstDetail);
        }

        public ABServiceRetObject AmazonScheduleGetReport()
        {
            return ABAmazonIntegration.AmazonScheduleGetReport();
        }

        public ABServiceRetObject AmazonProcessInvoiceData(string from_date, string to_date, AbMenuMaster Transaction_Type, AbPendingStatus pending_clear, AbECommerceVendorType vendor_type)
        {
            return ABAmazonIntegration.AmazonProcessInvoiceData(from_date, to_date, Transaction_Type, pending_clear, vendor_type);
        }
        public ABServiceRetObject AmazonGenerateInvoice(string location_id, string warehouse_id, string category_id, string party_id, List<ABMarketPlaceGenerateInvoiceDetail> lstDetail)
        {
            return ABAmazonIntegration.AmazonGenerateInvoice(location_id, warehouse_id, category_id, party_id, lstDetail);
        }
        public ABServiceRetObject AmazonDeleteInvoice(List<string> lstDetail)
        {
            return ABAmazonIntegration.AmazonDeleteInvoice(lstDetail);
        }
        public ABServiceRetObject SaveAmazonOrder(AbMenuMaster vtype, string location_id, string warehouse_id, string customer_id, List<Integration.AmazonIntegration.AmazonOrder> lstDetail)
        {

            return ABAmazonIntegration.SaveAmazonOrder(vtype, location_id, warehouse_id, customer_id, lstDetail);

        }
        public ABServiceRetObject PullOrderFromAmazon(string CreatedAfter, string CreatedBefore)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Failed, "Error");
            APIExtendedData ExtendedData = APIExtendedData.GetExtendedData(retObject, false);
            if (ExtendedData == null)
                return retObject;

            // Both bounds are converted with an empty format string before the call. A null result
            // is reported as no response from Amazon, and any other result is serialized whole
            // into JsonDataTable.
            var result = ABAmazonIntegration.GetOrderList(ExtendedData, ABConvert.ToDateTimeFromString(CreatedAfter, ""), ABConvert.ToDateTimeFromString(CreatedBefore, ""));

            if (result == null)
                return new ABServiceRetObject(APIReturnCode.Failed, "Unable to get Response from Amazon");

            retObject.JsonDataTable = ABConvert.ClassToJson(result);

            return AbGeneralFunction.ReturnOK(retObject);

        }

        public ABServiceRetObject AmazonGetStastics(AbECommerceVendorType vendor_type)
        {
            return ABAmazonIntegration.AmazonGetStastics(vendor_type);
        }
        public ABServiceRetObject AmazonInvoiceDetail(AbMenuMaster VType, AbECommerceVendorType vendor_type)
        {
            return ABAmazonIntegration.AmazonInvoiceDetail(VType, vendor_type);
        }

        #endregion
    }

}
