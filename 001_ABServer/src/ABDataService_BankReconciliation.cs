/*
 * Writes bank reconciliation results for the current enterprise and company.
 * SaveBankReconciliation queues one row per entry, keyed by voucher and ledgers, with cheque
 * number, amount, side and clearing date. SaveBankReconciliationByStatement instead links
 * statement lines to transactions or clears them, choosing per entry from which GUIDs are valid.
 * Both methods require a non-empty list, resolve the request context, reject expired subscriptions
 * and send all queued rows in one DataAccess.SetData call, whose result they return; exceptions
 * are logged and returned as Ex_Error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

using System.Reflection;

using ABGeneral;

// Related to : Bank Reconciliation

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        public ABServiceRetObject SaveBankReconciliation(List<ABBankReconciliation> bank_reconciliation_list)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Ex_Error, "Error");

            // Validations
            #region Validation
            if (bank_reconciliation_list == null || bank_reconciliation_list.Count <= 0)
            {
                // Null and empty lists are both rejected, so this method always queues at least
                // one row.
                return new ABServiceRetObject(APIReturnCode.E_InvalidInput, "Invalid Input : bank_reconciliation_list");
            }
            #endregion Validation

            // Main Process
            List<SetDataInfo> dbaList = new List<SetDataInfo>();

            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(ret, false, "");
                if (extended_data == null)
                {
                    return ret;
                }

                if (FABDataService.IsSubscriptionExpired(extended_data))
                {
                    return new ABServiceRetObject(APIReturnCode.E_SubscriptionExpired, "SubscriptionExpired");
                }
                                
                // Each entry becomes one row with no per-entry check. A null cheque_no makes Trim
                // throw, which ends in the catch with Ex_Error and nothing sent.
                foreach (ABBankReconciliation it in bank_reconciliation_list)
                {
                    dbaList.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveBankReconciliation,
                                                 new QueryParamML[]{new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id)
                                                     ,new QueryParamML (ParamTypeML.Guid,extended_data.company_id)
                                                     ,new QueryParamML(ParamTypeML.Guid,it.vid)
                                                     ,new QueryParamML(ParamTypeML.Guid,it.gl_id)
                                                     ,new QueryParamML(ParamTypeML.Guid,it.contra_glid)
                                                     ,new QueryParamML(ParamTypeML.String ,it.contra_party_id)
                                                     ,new QueryParamML(ParamTypeML.String ,it.cheque_no.Trim())
                                                     ,new QueryParamML(ParamTypeML.Decimal,it.amount)
                                                     ,new QueryParamML(ParamTypeML.Int,it.debit_credit)
                                                     ,new QueryParamML(ParamTypeML.Date ,it.clearing_date)}));
                }
                return DataAccess.SetData(extended_data, dbaList);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Ex_Error, "API: SaveBankReconciliation " + Environment.NewLine + ex.Message.ToString());
            }
        }
        public ABServiceRetObject SaveBankReconciliationByStatement(List<ABBankReconciliationByStatement> bank_reconciliation_list)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Ex_Error, "Error");

            // Validations
            #region Validation
            if (bank_reconciliation_list == null || bank_reconciliation_list.Count <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.E_InvalidInput, "Invalid Input : bank_reconciliation_list");
            }
            #endregion Validation

            // Main Process
            List<SetDataInfo> dbaList = new List<SetDataInfo>();

            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(ret, false, "");
                if (extended_data == null)
                {
                    return ret;
                }

                if (FABDataService.IsSubscriptionExpired(extended_data))
                {
                    return new ABServiceRetObject(APIReturnCode.E_SubscriptionExpired, "SubscriptionExpired");
                }
               
                foreach (ABBankReconciliationByStatement it in bank_reconciliation_list)
                {
                    // Entries whose bank_statement_id is not a valid GUID are skipped without any
                    // error.
                    if (AbValidateData.IsValidGUID(it.bank_statement_id))
                    {
                        // A valid trans_id links this statement line to that transaction.
                        if (AbValidateData.IsValidGUID(it.trans_id))
                        {
                            dbaList.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveBankReconciliationByStatement,
                                                    new QueryParamML[]{new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id)
                                                                    ,new QueryParamML(ParamTypeML.Guid , extended_data.company_id)
                                                                    ,new QueryParamML(ParamTypeML.Guid,it.trans_id)
                                                                    ,new QueryParamML(ParamTypeML.Guid ,it.bank_statement_id)}));
                        }
                        else if (AbValidateData.IsValidGUID(it.bank_statement_id))
                        {
                            // Reached when trans_id is not a valid GUID. The repeated statement
                            // check always holds here, so every such entry queues an
                            // UnClearBankReconciliationByStatement row for its statement line.
                            dbaList.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UnClearBankReconciliationByStatement,
                                                    new QueryParamML[]{new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id)
                                                                        ,new QueryParamML(ParamTypeML.Guid,extended_data.company_id)
                                                                        ,new QueryParamML(ParamTypeML.Guid,it.bank_statement_id)}));
                        }
                    }
                }
                // If every entry was skipped, an empty row list is still passed to SetData.
                return DataAccess.SetData(extended_data, dbaList);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Ex_Error, "API: SaveBankReconciliationByStatement " + Environment.NewLine + ex.Message.ToString());
            }
        }
    }
}
