/*
 * Finds or creates a point-of-sale customer for the current enterprise and company and returns its
 * id. Phone is the match key, with name used only when phone is blank; a miss saves a new customer
 * with a fresh GUID.
 */
using System;
using System.Linq;
using System.Data;
using ABGeneral;
using MySql.Data.MySqlClient;

namespace ABServer
{
    internal static partial class FABImportService
    {
        private static string GetPOSPartyID(APIExtendedData apiData, string name, string phone, string state_name)
        {
            string msg = "";
            string strFilter = "";
            // A whitespace-only phone counts as absent, so the name filter applies instead.
            if (!string.IsNullOrWhiteSpace(phone))
            {
                strFilter += " and phone = '" + MySqlHelper.EscapeString(phone) + "' ";
            }
            else
                strFilter += " and name = '" + MySqlHelper.EscapeString(name ?? "") + "' ";


            DataSet dsData = FABDataService.GetMisc(apiData, "select id from mst_pos_customer "
                 + " where enterprise_id = '" + MySqlHelper.EscapeString(ABConvert.ToString(apiData.enterprise_id)) + "' and company_id = '" + MySqlHelper.EscapeString(ABConvert.ToString(apiData.company_id)) + "'"
                 + strFilter, DatabaseType.Online, out msg, true);

            // If several customers match, the first returned row's id is used.
            if (!AbValidateData.IsNotValidDataSet(dsData))
            {
                return ABConvert.ToString(dsData.Tables[0].Rows[0]["id"]);
            }

            AbIPOSCustomerMaster _obj = new AbIPOSCustomerMaster();
            _obj.id = Guid.NewGuid().ToString();
            _obj.name = name;
            _obj.address.phone = phone;
            // The state id is looked up from the state name, while the name itself is kept
            // alongside it.
            _obj.address.state = GetID(apiData, AbMenuMaster.statemaster_english, state_name);
            _obj.address.state_name = state_name;

            FABDataService.SaveUpdate_POS_Customer(apiData, true, _obj);

            return _obj.id;
        }



    }
}
