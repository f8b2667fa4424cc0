/*
 * Returns the opening bills outstanding for one id as JSON. It first checks that the user has View
 * permission for the given voucher type, then runs the Display_OpeningBillsOutstanding query for
 * the current enterprise and company. Each row is mapped into an AbIOpeningBillsOutstanding, with
 * party, location, salesman and agent as id/name pairs, and the list is serialised into the
 * result's JsonDataTable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;

using System.Reflection;

using ABGeneral;

// Related to : Opening Bills Outstanding

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        public ABServiceRetObject Display_OpeningBillsOutstanding(AbMenuMaster voucher_type, string id)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Ex_Error, "Error");

            // Validations
            #region Validation
            if (id == null)
            {
                // Only null is rejected; an empty or malformed id goes on to the query.
                return new ABServiceRetObject(APIReturnCode.E_InvalidInput, "Invalid Input : id");
            }
            #endregion Validation

            // Main Process
            List<AbIOpeningBillsOutstanding> details = new List<AbIOpeningBillsOutstanding>();
            try
            {
                APIExtendedData extended_data = APIExtendedData.GetExtendedData(ret, false, "");
                if (extended_data == null)
                {
                    return ret;
                }

                // check user permission
                ret = FABConfigurationService.CheckForUserPermission(extended_data, voucher_type, AbDocumentRightBasedAction.View);
                // The permission result replaces the default ret and is returned as-is unless it
                // is None; on success, that same object later carries the JSON.
                if (ret.ReturnCode != APIReturnCode.None)
                {
                    return ret;
                }

                string errmsg = string.Empty;
                DataSet ds = DataAccess.GetData(extended_data, DatabaseType.Online, DataAccess.GetQuerySubType.Display_OpeningBillsOutstanding, out errmsg
                                                 , new QueryParamML(ParamTypeML.Guid, extended_data.enterprise_id)
                                                 , new QueryParamML(ParamTypeML.Guid, extended_data.company_id)
                                                 , new QueryParamML(ParamTypeML.Guid, id));
                // A query error message is checked before the empty-result check and is returned
                // as Ex_Error.
                if (!string.IsNullOrWhiteSpace(errmsg))
                {
                    return new ABServiceRetObject(APIReturnCode.Ex_Error, errmsg);
                }
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    // No rows yields E_RecordNotFound rather than an empty JSON list.
                    return new ABServiceRetObject(APIReturnCode.E_RecordNotFound, "No Record Found");
                }

                // Fill
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    AbIOpeningBillsOutstanding item = new AbIOpeningBillsOutstanding();
                    item.party.SetValue(ABConvert.ToString(dr["party_id"]), ABConvert.ToString(dr["party_name"]));
                    item.location.SetValue(ABConvert.ToString(dr["location_id"]), ABConvert.ToString(dr["location_name"]));
                    item.bill_id = ABConvert.ToString(dr["bill_id"]);
                    item.bill_no = ABConvert.ToString(dr["bill_no"]);
                    item.bill_date = ABConvert.ToDateTimeString(dr["bill_date"]);
                    item.due_date = ABConvert.ToDateTimeString(dr["due_date"]);
                    item.currency = ABConvert.ToString(dr["currency_code"]);
                    item.conversion_rate = ABConvert.ToDouble(dr["conv_rate"]);
                    // debit_credit is read as an integer and cast straight to AbDebitCredit.
                    item.debit_credit = (AbDebitCredit)ABConvert.ToInt32(dr["debit_credit"]);
                    item.outstanding_fc = ABConvert.ToDouble(dr["outstanding_fc"]);
                    item.outstanding_lc = ABConvert.ToDouble(dr["outstanding_lc"]);
                    item.salesman.SetValue(ABConvert.ToString(dr["salesman_id"]), ABConvert.ToString(dr["salesman_name"]));
                    item.agent.SetValue(ABConvert.ToString(dr["agent_id"]), ABConvert.ToString(dr["agent_name"]));
                    details.Add(item);
                }

                // The whole list is serialised at once into JsonDataTable, and ReturnOK is then
                // applied to that same result object.
                ret.JsonDataTable = ABConvert.ClassToJson(details);

                return AbGeneralFunction.ReturnOK(ret);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.Ex_Error, "API: Display_OpeningBillsOutstanding" + Environment.NewLine + ex.Message.ToString());
            }
        }
    }
}
