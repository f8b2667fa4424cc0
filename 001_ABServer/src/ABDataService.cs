/*
 * Exposes the ledger, ledger attribute, payment terms, payment stage, milestone payment, voucher,
 * market place payment and transfer journal endpoints of a partial service class. Most endpoints
 * start with a default BackendError result, fetch the request context with
 * APIExtendedData.GetExtendedData, and return that default result when the context is null. The
 * ledger reads query DataAccess themselves and map the first row into a DTO, which is serialized
 * into JsonDataTable and returned through ReturnOK. The other endpoints pass their work to
 * FABDataService. Methods with a try block log exceptions and return BackendError, with the API
 * method name and the exception message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using ABGeneral;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using StackExchange.Redis;
namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        #region Ledger Related Func

        /// <summary>
        /// Loads one ledger master for the caller's enterprise and company and returns it as
        /// serialized AbILedgerInformation. A null id gives InvalidInput. A failed permission check
        /// returns that check's result as it is. A query error gives BackendError with the error
        /// text, and an empty result gives DataNotFound.
        /// </summary>
        public ABServiceRetObject Display_Ledger(string id)
        {
            // This default result is what the caller receives when no request context can be
            // resolved, so a missing context shows up as BackendError "Error".
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.BackendError, "Error");

            // Only null is rejected here. Any other string, including an empty one, is passed on
            // as the Guid query parameter.
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");
            }

            AbILedgerInformation ledger_information = new AbILedgerInformation();

            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObj);

                if (extended_data == null)
                {
                    return retObj;
                }

                // retObj is replaced by the permission result. On success that same object is
                // reused below to carry JsonDataTable into ReturnOK.
                retObj = FABConfigurationService.CheckForUserPermission(extended_data, AbMenuMaster.LEDGER, AbDocumentRightBasedAction.READ);

                if (retObj.ReturnCode != APIReturnCode.Success)
                {
                    return retObj;
                }

                string error = string.Empty;

                // The enterprise and company ids come from the resolved context, not from the
                // caller's arguments. Only the ledger id is taken from input.
                DataSet ds = DataAccess.GetData(extended_data, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayMstLedger, out error, new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.Guid, id));

                // The error text is checked before the dataset, so a non-blank error returns
                // BackendError even if rows came back.
                if (string.IsNullOrWhiteSpace(error) == false)
                {
                    return new ABServiceRetObject(APIReturnCode.BackendError, error);
                }
                else if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.DataNotFound, "No Record Found");
                }

                // Only the first row is mapped, and any further rows in the first table are
                // ignored.
                DataRow row = ds.Tables[0].Rows[0];

                // The master type is read as an integer and cast to the menu enum. It is used only
                // for the common property lookup further down.
                AbMenuMaster _type = (AbMenuMaster)ABConvert.ToInt32(row["master_type"]);

                ledger_information.id = ABConvert.ToString(row["id"]);
                ledger_information.name = ABConvert.ToString(row["name"]);
                // The FL names are fetched by a separate call keyed on the id argument, not on the
                // id column read from the row.
                ledger_information.fl_names = FABDataService.GetFLNames(extended_data, retObj, extended_data.enterprise_id, extended_data.company_id, id);

                // DisplayCode fills the code configuration in place through the ref field, using
                // the same row.
                FABDataService.DisplayCode(ref ledger_information.code_config, row);

                ledger_information.under_ledger_group_id = ABConvert.ToString(row["under_ledger_group_id"]);
                ledger_information.classification = ABConvert.ToString(row["classification"]);
                ledger_information.bank_acct_no = ABConvert.ToString(row["bank_acct_no"]);
                ledger_information.rtgs_no = ABConvert.ToString(row["rtgs_no"]);
                ledger_information.is_subledger = ABConvert.ToBoolean(row["is_subledger"]);
                ledger_information.under_ledger_id = ABConvert.ToString(row["under_ledger_id"]);
                ledger_information.acc_dep_gl_id = ABConvert.ToString(row["acc_dep_gl_id"]);
                ledger_information.inactive = ABConvert.ToBoolean(row["inactive"]);
                ledger_information.tds_applicable = ABConvert.ToBoolean(row["tds_applicable"]);
                ledger_information.check_budget = ABConvert.ToBoolean(row["check_budget"]);
                ledger_information.tds_section_id = ABConvert.ToString(row["tds_section_id"]);
                ledger_information.project_attribute_tracking = ABConvert.ToBoolean(row["project_attribute_tracking"]);
                // The five attribute flags are added in fixed order, so index 0 is attribute1 and
                // index 4 is attribute5. Clients depend on that position.
                ledger_information.attribute_applicable = new List<bool>();
                ledger_information.attribute_applicable.Add(ABConvert.ToBoolean(row["attribute1_applicable"]));
                ledger_information.attribute_applicable.Add(ABConvert.ToBoolean(row["attribute2_applicable"]));
                ledger_information.attribute_applicable.Add(ABConvert.ToBoolean(row["attribute3_applicable"]));
                ledger_information.attribute_applicable.Add(ABConvert.ToBoolean(row["attribute4_applicable"]));
                ledger_information.attribute_applicable.Add(ABConvert.ToBoolean(row["attribute5_applicable"]));
                ledger_information.predefined = ABConvert.ToBoolean(row["predefined"]);
                ledger_information.cash_bank_type = (AbCashBankType)ABConvert.ToInt32(row["cash_bank_type"]);
                // Unlike the ToBoolean fields above, the loan flag is true only when the column
                // converts to exactly 1. For example, a stored 2 yields false.
                ledger_information.loan_info.is_loan_account = ABConvert.ToInt32(row["is_loan_account"]) == 1;
                ledger_information.loan_info.address = ABConvert.ToString(row["loan_address"]);
                ledger_information.loan_info.pan = ABConvert.ToString(row["loan_pan"]);
                ledger_information.loan_info.roi = ABConvert.ToDouble(row["loan_roi"]);
                ledger_information.loan_info.calculation = (AbLoanCalculation)ABConvert.ToInt32(row["loan_calculation"]);
                ledger_information.loan_info.compounding_on = (AbLoanCompoundingOn)ABConvert.ToInt32(row["loan_compounding_on"]);

                // The common property block is built from the master type read above and the id
                // already copied from the row.
                ledger_information.common_property = FABDataService.Display_CommonProperty_Master(extended_data, _type, ledger_information.id, row);

                retObj.JsonDataTable = ABConvert.ClassToJson(ledger_information);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                // extended_data is declared inside the try, so the logger receives null for it.
                // The method is identified through MethodBase instead.
                ABLogger.LogException(extended_data: null, methodbase: MethodBase.GetCurrentMethod(), exception: ex, custom_message: ex.Message);
                return new ABServiceRetObject(APIReturnCode.BackendError, "API: Display_Ledger" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns the code configuration, the nature and the list of selectable nature types for
        /// one ledger group. No permission check is made here.
        /// </summary>
        public ABServiceRetObject GetLedgerGroupInfo(string id)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.BackendError, "Error");

            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");
            }

            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObj);

                if (extended_data == null)
                {
                    return retObj;
                }

                string error = string.Empty;

                DataSet ds = DataAccess.GetData(extended_data, DatabaseType.Online, DataAccess.GetQuerySubType.GetLedgerGroupInfo, out error, new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.Guid, id));

                if (string.IsNullOrWhiteSpace(error) == false)
                {
                    return new ABServiceRetObject(APIReturnCode.BackendError, error);
                }
                else if (ABConvert.IsEmptyDataSet(ds))
                {
                    // A missing group is reported as Success with a message and no serialized DTO.
                    // This differs from Display_Ledger, which returns DataNotFound.
                    return new ABServiceRetObject(APIReturnCode.Success, "Ledger Group info not found");
                }

                DataRow row = ds.Tables[0].Rows[0];

                AbILedgerGroupInfo led = new AbILedgerGroupInfo();

                FABDataService.DisplayCode(ref led.code_config, row);

                AbLedgerNature nature = (AbLedgerNature)ABConvert.ToInt32(row["nature_type"]);

                led.nature = nature;

                // The group's own nature always comes first in the list, followed by the natures a
                // ledger under it may also use. For example, CASH yields CASH, INVESTMENT and
                // DEBTOR. Natures without a case, such as DIRECT_EXPENSES, yield a one-element
                // list.
                List<AbLedgerNature> lst_nature = new List<AbLedgerNature>();

                switch (nature)
                {
                    case AbLedgerNature.BANK_ASSET:
                        lst_nature.Add(AbLedgerNature.BANK_ASSET);
                        lst_nature.Add(AbLedgerNature.FIXED_ASSET);
                        lst_nature.Add(AbLedgerNature.INVESTMENT);
                        lst_nature.Add(AbLedgerNature.DEBTOR);
                        lst_nature.Add(AbLedgerNature.CASH);
                        break;
                    case AbLedgerNature.CASH:
                        lst_nature.Add(AbLedgerNature.CASH);
                        lst_nature.Add(AbLedgerNature.INVESTMENT);
                        lst_nature.Add(AbLedgerNature.DEBTOR);
                        break;
                    case AbLedgerNature.NORMAL_EXPENSES:
                        lst_nature.Add(AbLedgerNature.NORMAL_EXPENSES);
                        lst_nature.Add(AbLedgerNature.DIRECT_EXPENSES);
                        lst_nature.Add(AbLedgerNature.INDIRECT_EXPENSES);
                        break;
                    case AbLedgerNature.INDIRECT_EXPENSES:
                        lst_nature.Add(AbLedgerNature.INDIRECT_EXPENSES);
                        lst_nature.Add(AbLedgerNature.DIRECT_EXPENSES);
                        break;
                    case AbLedgerNature.NORMAL_INCOME:
                        lst_nature.Add(AbLedgerNature.NORMAL_INCOME);
                        lst_nature.Add(AbLedgerNature.DIRECT_INCOME);
                        break;
                    case AbLedgerNature.CURRENT_LIABILITY:
                        lst_nature.Add(AbLedgerNature.CURRENT_LIABILITY);
                        lst_nature.Add(AbLedgerNature.LONGTERM_LIABILITY);
                        lst_nature.Add(AbLedgerNature.CREDITOR);
                        break;
                    default:
                        lst_nature.Add(nature);
                        break;
                }

                foreach (var item in lst_nature)
                {
                    // For an enum based on int, GetHashCode returns its numeric value. Each entry
                    // then pairs that number with the enum member name.
                    led.applicable_nature_type.Add(new AbIIDValue(item.GetHashCode(), item.ToString()));
                }

                retObj.JsonDataTable = ABConvert.ClassToJson(led);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(extended_data: null, methodbase: MethodBase.GetCurrentMethod(), exception: ex, custom_message: ex.Message);
                return new ABServiceRetObject(APIReturnCode.BackendError, "API: GetLedgerGroupInfo" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns the ledger details needed while entering a voucher: nature, party flag, TDS
        /// data, balance, budget and attribute flags. The balance is evaluated for the given
        /// voucher id and voucher date. All four arguments must be non-null, and only the first
        /// null one is reported.
        /// </summary>
        public ABServiceRetObject GetLedgerInfo(string ledger_id, string location_id, string voucher_id, string voucher_date)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.BackendError, "Error");

            if (ledger_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : ledger_id");
            }
            else if (location_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : location_id");
            }
            else if (voucher_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : voucher_id");
            }
            else if (voucher_date == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : voucher_date");
            }

            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObj);

                if (extended_data == null)
                {
                    return retObj;
                }

                string error = string.Empty;

                Guid ledger_guid;

                // An id that does not parse as a Guid is answered as Success "Ledger info not
                // found" without running any query.
                if (Guid.TryParse(ledger_id, out ledger_guid) == false)
                {
                    return new ABServiceRetObject(APIReturnCode.Success, "Ledger info not found");
                }

                // The ledger id goes into the query as replaced text rather than as a bound
                // parameter. The parsed Guid's canonical string, wrapped in single quotes, is what
                // gets substituted. The voucher date is passed as a Date parameter and the voucher
                // id as a Guid.
                DataSet ds = DataAccess.GetData(extended_data, DatabaseType.Online, DataAccess.GetQuerySubType.GetLedgerInfoWithBalance, out error, new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.ReplaceInQuery, "'" + ledger_guid.ToString() + "'"), new QueryParamML(ParamTypeML.Date, voucher_date), new QueryParamML(ParamTypeML.Guid, voucher_id));

                if (string.IsNullOrWhiteSpace(error) == false)
                {
                    return new ABServiceRetObject(APIReturnCode.BackendError, error);
                }
                else if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.Success, "Ledger info not found");
                }

                // The TDS update runs on the dataset before the row is read. Whatever it writes
                // into the tds_section_id and tds_rate columns named here is what the mapping
                // below picks up. The three empty strings are the column names not supplied for
                // this call.
                FABDataService.UpdateTDSInfo(extended_data, ds,
                                            "tds_section_id",
                                            string.Empty, string.Empty,
                                            string.Empty, "tds_rate");

                DataRow row = ds.Tables[0].Rows[0];

                AbILedgerInfo ledger_info = new AbILedgerInfo();
                ledger_info.nature_type = (AbLedgerNature)ABConvert.ToInt32(row["nature_type"]);
                // The party check uses the nature just read and the original ledger_id string, not
                // the parsed Guid.
                ledger_info.is_party = FABDataService.IsParty(extended_data, ledger_info.nature_type, ledger_id);
                ledger_info.code = ABConvert.ToString(row["code"]);
                // The investment flag is derived from the ledger code alone, so the code must be
                // read first.
                ledger_info.is_investment = ABConvertBusiness.IsInvestment(ledger_info.code);
                ledger_info.tds_applicable = ABConvert.ToInt32(row["tds_applicable"]) == 1;
                ledger_info.project_attribute_tracking = ABConvert.ToInt32(row["project_attribute_tracking"]) == 1;
                ledger_info.tds_section_id = ABConvert.ToString(row["tds_section_id"]);
                ledger_info.tds_rate = ABConvert.ToDouble(row["tds_rate"]);
                ledger_info.cash_bank_type = (AbCashBankType)ABConvert.ToInt32(row["cash_bank_type"]);
                ledger_info.balance = ABConvert.ToDouble(row["balance"]);
                ledger_info.check_budget = ABConvert.ToInt32(row["check_budget"]) == 1;
                // The budget is looked up only for ledgers flagged to check budget, using the
                // voucher date and location. Otherwise the budget field is left at its default.
                if (ledger_info.check_budget == true)
                {
                    ledger_info.budget = FABDataService.ShowBudgetOnUI(extended_data, ledger_id, voucher_date, location_id, string.Empty, string.Empty, string.Empty);
                }

                // The list is pre-filled with five entries so that indexes 0 to 4 can be assigned
                // below. Assigning by index into an empty List would throw
                // ArgumentOutOfRangeException.
                ledger_info.attribute_applicable = new List<bool> { false, false, false, false, false };

                ledger_info.attribute_applicable[0] = ABConvert.ToInt32(row["attribute1_applicable"]) == 1;
                ledger_info.attribute_applicable[1] = ABConvert.ToInt32(row["attribute2_applicable"]) == 1;
                ledger_info.attribute_applicable[2] = ABConvert.ToInt32(row["attribute3_applicable"]) == 1;
                ledger_info.attribute_applicable[3] = ABConvert.ToInt32(row["attribute4_applicable"]) == 1;
                ledger_info.attribute_applicable[4] = ABConvert.ToInt32(row["attribute5_applicable"]) == 1;

                retObj.JsonDataTable = ABConvert.ClassToJson(ledger_info);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(extended_data: null, methodbase: MethodBase.GetCurrentMethod(), exception: ex, custom_message: ex.Message);
                return new ABServiceRetObject(APIReturnCode.BackendError, "API: GetLedgerInfo" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Saves or updates a ledger through FABDataService. After a successful save it refreshes
        /// the parent tags of ledgers in the caller's context. A failed save returns the save
        /// result unchanged and skips the refresh.
        /// </summary>
        public ABServiceRetObject SaveUpdate_Ledger(bool is_new_mode, AbILedgerInformation ledger_information)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.BackendError, "Error");

            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObj);

                if (extended_data == null)
                {
                    return retObj;
                }

                retObj = FABDataService.SaveUpdate_Ledger(extended_data, is_new_mode, ledger_information);

                if (retObj.ReturnCode != APIReturnCode.Success)
                {
                    return retObj;
                }

                // This refresh runs only after the save succeeded, and nothing is checked after
                // it.
                FABDataService.Update_IsParentTag_InLedger(extended_data);

                // A new Success object with an empty message is returned, so any data the save
                // placed in retObj does not reach the caller.
                return new ABServiceRetObject(APIReturnCode.Success, string.Empty);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(extended_data: null, methodbase: MethodBase.GetCurrentMethod(), exception: ex, custom_message: ex.Message);
                return new ABServiceRetObject(APIReturnCode.BackendError, "API: SaveUpdate_Ledger" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion        
        #region Ledger Attribute Function

        /// <summary>
        /// Resolves the request context and returns the ledger attribute save result exactly as
        /// FABDataService produces it.
        /// </summary>
        public ABServiceRetObject SaveUpdate_LedgerAttribute(bool is_new_mode, AbISingleLineMaster master)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.BackendError, "Error");

            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObj);

                if (extended_data == null)
                {
                    return retObj;
                }

                return FABDataService.SaveUpdate_LedgerAttribute(extended_data, is_new_mode, master);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(extended_data: null, methodbase: MethodBase.GetCurrentMethod(), exception: ex, custom_message: ex.Message);
                return new ABServiceRetObject(APIReturnCode.BackendError, "API: SaveUpdate_LedgerAttribute" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Loads one ledger attribute master following the same sequence as Display_Ledger: a null
        /// check, context, a READ permission check on LEDGER_ATTRIBUTE, a query, then mapping the
        /// first row.
        /// </summary>
        public ABServiceRetObject Display_LedgerAttribute(string id)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.BackendError, "Error");

            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");
            }

            AbISingleLineMaster master = new AbISingleLineMaster();

            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObj);

                if (extended_data == null)
                {
                    return retObj;
                }

                retObj = FABConfigurationService.CheckForUserPermission(extended_data, AbMenuMaster.LEDGER_ATTRIBUTE, AbDocumentRightBasedAction.READ);

                if (retObj.ReturnCode != APIReturnCode.Success)
                {
                    return retObj;
                }

                string error = string.Empty;

                DataSet ds = DataAccess.GetData(extended_data, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayLedgerAttribute, out error, new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id), new QueryParamML(ParamTypeML.Guid, extended_data.company_id), new QueryParamML(ParamTypeML.Guid, id));

                if (string.IsNullOrWhiteSpace(error) == false)
                {
                    return new ABServiceRetObject(APIReturnCode.BackendError, error);
                }
                else if (ABConvert.IsEmptyDataSet(ds))
                {
                    // An empty dataset gives DataNotFound here, the same as Display_Ledger.
                    return new ABServiceRetObject(APIReturnCode.DataNotFound, "No Record Found");
                }

                DataRow row = ds.Tables[0].Rows[0];

                // The id is round-tripped through a Guid conversion, so the returned id is the
                // stored value in canonical Guid text, not the caller's id string.
                master.id = ABConvert.ToGuid(row["id"]).ToString();
                master.name = ABConvert.ToString(row["name"]);
                master.sequence = ABConvert.ToInt32(row["sequence"]);

                FABDataService.DisplayCode(ref master.code_config, row);

                master.inactive = ABConvert.ToBoolean(row["inactive"]);

                retObj.JsonDataTable = ABConvert.ClassToJson(master);
                return AbGeneralFunction.ReturnOK(retObj);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(extended_data: null, methodbase: MethodBase.GetCurrentMethod(), exception: ex, custom_message: ex.Message);
                return new ABServiceRetObject(APIReturnCode.BackendError, "API: Display_LedgerAttribute" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion
        /// <summary>
        /// Resolves the request context and hands the payment terms save to FABDataService,
        /// returning its result directly.
        /// </summary>
        public ABServiceRetObject SaveUpdate_PaymentTerms(bool is_new_mode, AbIPaymentTerms payment_terms)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.BackendError, "Error");

            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObj);

                if (extended_data == null)
                {
                    return retObj;
                }

                return FABDataService.SaveUpdate_PaymentTerms(extended_data, is_new_mode, payment_terms);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(extended_data: null, methodbase: MethodBase.GetCurrentMethod(), exception: ex, custom_message: ex.Message);
                return new ABServiceRetObject(APIReturnCode.BackendError, "API: SaveUpdate_PaymentTerms" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// This forwards only the id. There is no context lookup and no try block here, so any
        /// exception from the call is not caught in this method.
        /// </summary>
        public ABServiceRetObject Display_PaymentTerms(string id)
        {
            return FABDataService.Display_PaymentTerms(id);
        }

        /// <summary>
        /// Resolves the request context and hands the payment stage save to FABDataService,
        /// returning its result directly.
        /// </summary>
        public ABServiceRetObject SaveUpdate_PaymentStage(bool is_new_mode, AbIPaymentStage info)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.BackendError, "Error");

            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObj);

                if (extended_data == null)
                {
                    return retObj;
                }

                return FABDataService.SaveUpdate_PaymentStage(extended_data, is_new_mode, info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(extended_data: null, methodbase: MethodBase.GetCurrentMethod(), exception: ex, custom_message: ex.Message);
                return new ABServiceRetObject(APIReturnCode.BackendError, "API: SaveUpdate_PaymentStage" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// This forwards the id with no context lookup or exception handling in this method.
        /// </summary>
        public ABServiceRetObject Display_PaymentStage(string id)
        {
            return FABDataService.Display_PaymentStage(id);
        }

        /// <summary>
        /// Resolves the request context and hands the milestone payment save to FABDataService,
        /// returning its result directly.
        /// </summary>
        public ABServiceRetObject SaveUpdate_ProgressMilestonePayment(bool is_new_mode, AbIProgressMilestonePayment info)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.BackendError, "Error");

            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObj);

                if (extended_data == null)
                {
                    return retObj;
                }

                return FABDataService.SaveUpdate_ProgressMilestonePayment(extended_data, is_new_mode, info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(extended_data: null, methodbase: MethodBase.GetCurrentMethod(), exception: ex, custom_message: ex.Message);
                return new ABServiceRetObject(APIReturnCode.BackendError, "API: SaveUpdate_ProgressMilestonePayment" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// This forwards the id with no context lookup or exception handling in this method.
        /// </summary>
        public ABServiceRetObject Display_ProgressMilestonePayment(string id)
        {
            return FABDataService.Display_ProgressMilestonePayment(id);
        }
        #region Voucher

        /// <summary>
        /// One endpoint serves both receipt and payment vouchers. The voucher type picks between
        /// them, and the arguments are forwarded as id first, then type.
        /// </summary>
        public ABServiceRetObject Display_PaymentReceiptVoucher(AbMenuMaster vtype, string id)
        {
            return FABDataService.Display_ReceiptPaymentVoucher(id, vtype);
        }

        /// <summary>
        /// The voucher type is forwarded with the mode and payload, so the same save path handles
        /// both receipts and payments.
        /// </summary>
        public ABServiceRetObject SaveUpdate_PaymentReceiptVoucher(AbMenuMaster vtype, bool is_new_mode, AbIPaymentVoucher info)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.BackendError, "Error");

            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObj);

                if (extended_data == null)
                {
                    return retObj;
                }

                return FABDataService.SaveUpdate_ReceiptPaymentVoucher(extended_data, vtype, is_new_mode, info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(extended_data: null, methodbase: MethodBase.GetCurrentMethod(), exception: ex, custom_message: ex.Message);
                return new ABServiceRetObject(APIReturnCode.BackendError, "API: SaveUpdate_PaymentReceiptVoucher" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Saves one additional voucher produced during bank reconciliation, returning the result
        /// as FABDataService produces it.
        /// </summary>
        public ABServiceRetObject SaveRecoAdditionalVoucher(ABBankStatementVoucherInfo info)
        {
            // A null payload returns the generic BackendError "Error" before any context lookup,
            // not InvalidInput as in the list variant.
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.BackendError, "Error");
            }

            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.BackendError, "Error");

            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObj);

                if (extended_data == null)
                {
                    return retObj;
                }

                return FABDataService.SaveRecoAdditionalVoucher(extended_data, info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(extended_data: null, methodbase: MethodBase.GetCurrentMethod(), exception: ex, custom_message: ex.Message);
                return new ABServiceRetObject(APIReturnCode.BackendError, "API: SaveRecoAdditionalVoucher" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Saves several reconciliation vouchers one after another with a single request context. A
        /// null or empty list is rejected as InvalidInput before any context lookup.
        /// </summary>
        public ABServiceRetObject SaveRecoAdditionalVoucherMulti(List<ABBankStatementVoucherInfo> lstInfo)
        {
            if (lstInfo == null || lstInfo.Count <= 0)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Data: lstInfo");
            }

            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.BackendError, "Error");

            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObj);

                if (extended_data == null)
                {
                    return retObj;
                }

                // The loop stops at the first item whose result is null or not Success and returns
                // that result, which may itself be null. For example, with three items where the
                // second fails, the first stays saved, the third is never attempted, and the
                // second's result is returned. This method does nothing to undo earlier saves.
                foreach (var item in lstInfo)
                {
                    retObj = FABDataService.SaveRecoAdditionalVoucher(extended_data, item);

                    if (retObj == null
                        || retObj.ReturnCode != APIReturnCode.Success)
                    {
                        return retObj;
                    }
                }

                // This is reached only when every item returned Success, and it returns a new
                // Success with an empty message.
                return new ABServiceRetObject(APIReturnCode.Success, string.Empty);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(extended_data: null, methodbase: MethodBase.GetCurrentMethod(), exception: ex, custom_message: ex.Message);
                return new ABServiceRetObject(APIReturnCode.BackendError, "API: SaveRecoAdditionalVoucherMulti" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #region Market Place

        /// <summary>
        /// The menu type is fixed to MARKETPLACE_PAYMENT, so callers cannot choose another voucher
        /// type here.
        /// </summary>
        public ABServiceRetObject Display_MarketPlacePayment(string id)
        {
            return FABDataService.Display_MarketPlacePayment(id, AbMenuMaster.MARKETPLACE_PAYMENT);
        }

        /// <summary>
        /// Resolves the request context and saves with the fixed MARKETPLACE_PAYMENT menu type,
        /// returning FABDataService's result directly.
        /// </summary>
        public ABServiceRetObject SaveUpdate_MarketPlacePayment(bool is_new_mode, AbIMarketPlacePayment info)
        {
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.BackendError, "Error");

            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObj);

                if (extended_data == null)
                {
                    return retObj;
                }

                return FABDataService.SaveUpdate_MarketPlacePayment(extended_data, AbMenuMaster.MARKETPLACE_PAYMENT, is_new_mode, info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(extended_data: null, methodbase: MethodBase.GetCurrentMethod(), exception: ex, custom_message: ex.Message);
                return new ABServiceRetObject(APIReturnCode.BackendError, "API: SaveUpdate_MarketPlacePayment" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion
        #region Transfer Journal Voucher

        /// <summary>
        /// The voucher type is fixed to TRANSFER_JOURNAL_VOUCHER before delegating. There is no
        /// context lookup or exception handling in this method.
        /// </summary>
        public ABServiceRetObject Display_TransferJournalVoucher(string id)
        {
            AbMenuMaster vtype = AbMenuMaster.TRANSFER_JOURNAL_VOUCHER;

            return FABDataService.Display_TransferJournalVoucher(id, vtype);
        }

        /// <summary>
        /// Resolves the request context and saves with the fixed transfer journal type, returning
        /// the FABDataService result unchanged.
        /// </summary>
        public ABServiceRetObject SaveUpdate_TransferJournalVoucher(bool is_new_mode, AbITransferJournalVoucher transfer_journal_voucher)
        {
            AbMenuMaster vtype = AbMenuMaster.TRANSFER_JOURNAL_VOUCHER;

            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.BackendError, "Error");

            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(retObj);

                if (extended_data == null)
                {
                    return retObj;
                }

                return FABDataService.SaveUpdate_TransferJournalVoucher(extended_data, vtype, is_new_mode, transfer_journal_voucher);
            }
            catch (Exception ex)
            {
                // As in the other catch blocks, the exception is logged with null context and
                // turned into BackendError prefixed with this API's name.
                ABLogger.LogException(extended_data: null, methodbase: MethodBase.GetCurrentMethod(), exception: ex, custom_message: ex.Message);
                return new ABServiceRetObject(APIReturnCode.BackendError, "API: SaveUpdate_TransferJournalVoucher" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion
        #endregion
        
    }
}
