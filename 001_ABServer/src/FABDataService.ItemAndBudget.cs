/*
 * Finds an item id and a ledger's budget amount in the online database. Each query covers the
 * current company and its parent company, and the text values are escaped through SqlText before
 * they go into the SQL. The item lookup returns an empty string when the data set fails
 * validation. The budget lookup returns 0.0 when the data set fails validation.
 */
using System;
using System.Data;
using System.IO;
using ABGeneral;
using MySql.Data.MySqlClient;

namespace ABServer
{
    internal static partial class FABDataService
    {    
        internal static String GetItemID(APIExtendedData apiData, String ItemMappingCode, String ItemName)
        {
            String missingParametesrs = "";

            DataSet dsItem;
            // A non-blank mapping code decides the lookup alone. If the code matches nothing, the
            // result is empty and the item name is never tried.
            if (!String.IsNullOrWhiteSpace(ItemMappingCode))
            {
                dsItem = GetMisc(apiData, "select item_id from mst_item_mapping_code where enterprise_id = '" + apiData.enterprise_id + "' and mapping_code = '" + SqlText(ItemMappingCode) + "' and company_id in ('" + apiData.company_id + "', '" + ServerStatic.GetCompanyGeneralSetup(apiData).parent_company_id + "') ", DatabaseType.Online, out missingParametesrs, true);
                if (AbValidateData.IsNotValidDataSet(dsItem))
                    return String.Empty;
                // When several rows match, the first row's id is returned.
                return ABConvert.ToString(dsItem.Tables[0].Rows[0]["item_id"]);
            }
            
            dsItem = GetMisc(apiData, "select id from mst_item where enterprise_id = '" + apiData.enterprise_id + "' and name = '" + SqlText(ItemName) + "' and company_id in ('" + apiData.company_id + "', '" + ServerStatic.GetCompanyGeneralSetup(apiData).parent_company_id + "') ", DatabaseType.Online, out missingParametesrs, true);
            if (AbValidateData.IsNotValidDataSet(dsItem))
                return String.Empty;
            return ABConvert.ToString(dsItem.Tables[0].Rows[0]["id"]);
        }                               

        /// <summary>
        /// Text is appended only when the file already exists, so this never creates the file.
        /// </summary>
        private static void log(string message)
        {
            string appeedPrefix = @"D:\KK.txt";
            if (File.Exists(appeedPrefix))
            {
                File.AppendAllText(appeedPrefix, message + Environment.NewLine);
            }
        }

        private static String SqlText(String value)
        {
            // A null value is returned as null rather than escaped.
            if (value == null)
                return null;
            return MySqlHelper.EscapeString(value);
        }

        internal static double ShowBudgetOnUI(APIExtendedData apiData, String ledger_id, String vdate, String location_id, String project_id, String work_order_id, String site_id)
        {
            AbIFinanceSetup fSetup = ServerStatic.GetCompanyFinanceSetup(apiData);
            // When the finance setup needs no budget, 0.0 is returned before the general or
            // inventory setup is read.
            if (!fSetup.IsBudgetRequired())
                return 0.0;
            AbICompanyGeneralSetup cSetup = ServerStatic.GetCompanyGeneralSetup(apiData);
            AbIInventorySetup iSetup = ServerStatic.GetCompanyInventorySetup(apiData);
            String missingParametesrs = "";
            String filterQuery = "";
            DataSet dsBudget = null;
            if (fSetup.budget_exceed_control == ABBudgetExceedControl.StrictAndDontAllowRececiptsExceedingBudget)
            {
                // In strict mode the only filter is the branch, and only for multi-location
                // companies with a location that parses to a non-empty Guid. The project and site
                // ids are ignored.
                if(cSetup.is_multi_location && ABConvert.ToGuid(location_id) != Guid.Empty)
                    filterQuery += " and ifnull(branch_id, '') = '" + SqlText(location_id) + "'";
                dsBudget = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetBudgetAtDisplay, out missingParametesrs, new QueryParamML(ParamTypeML.Guid, ledger_id, 0), new QueryParamML(ParamTypeML.DateTime, vdate, 0), new QueryParamML(ParamTypeML.ReplaceInQuery, filterQuery, 0));
            }
            else if (fSetup.budget_exceed_control == ABBudgetExceedControl.RelaxedAndAllowReceiptExceedingBudget || fSetup.budget_exceed_control == ABBudgetExceedControl.DontCheckForBudget)
            {
                if (ABConvert.ToGuid(project_id) != Guid.Empty)
                    filterQuery += " and ifnull(project_id, '') = '" + SqlText(project_id) + "'";
                // The site filter applies only in the don't-check mode with project cost tracking.
                // In the relaxed mode only the project narrows the sum.
                if (iSetup.IsApplicable(AbProjectMaterialCostTracking.Project) && fSetup.budget_exceed_control == ABBudgetExceedControl.DontCheckForBudget && ABConvert.ToGuid(site_id) != Guid.Empty) 
                    filterQuery += " and ifnull(site_id, '') = '" + SqlText(site_id) + "'";

                // Allocations are summed against the ledger's parent group, not the ledger itself.
                dsBudget = GetMisc(apiData, "select sum(amount) as budget  from con_budget_allocation  where gl_id = (select under_ledger_group_id from mst_ledger where id = '" + SqlText(ledger_id) + "') " + filterQuery, DatabaseType.Online, out missingParametesrs, true);
            }
            // Any other control mode leaves dsBudget null, so 0.0 is returned.
            if (AbValidateData.IsNotValidDataSet(dsBudget))
                return 0.0;
            return ABConvert.ToDouble(dsBudget.Tables[0].Rows[0]["budget"]);
        }
    }
}
