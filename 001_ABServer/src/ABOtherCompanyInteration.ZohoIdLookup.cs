/*
 * Resolves a Zoho id to the local ab_id by querying the online database with the enterprise,
 * company, master type and Zoho id, and returning the first row's ab_id. If no row matches and
 * with_create is set, it branches on the master type to a create routine. For ledgers,
 * CreateLedger first tries FABImportService.GetID with the Zoho name. If that finds nothing, it
 * saves a new ledger. Either way, it calls AddMapping with the resulting id.
 */
using System;
using ABGeneral;
using System.Data;
using Newtonsoft.Json;

namespace ABServer
{
    internal static partial class ABOtherCompanyInteration
    {
        internal partial class Zoho
        {
            private string GetID(APIExtendedData apiData, ABGeneral.AbMenuMaster vtype, string zoho_id, string zoho_name = "", bool with_create = false,string Ltype="")
            {
                string querytype = string.Empty;
                // The master type is sent as vtype.GetHashCode(), which for an enum is its
                // underlying integer value.
                DataSet _Dataset = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetFentemexIDForZohoID, out querytype, new QueryParamML[]{new QueryParamML(ParamTypeML.Guid,apiData.enterprise_id,0)
                    ,new QueryParamML(ParamTypeML.Guid,apiData.company_id,0)
                    ,new QueryParamML(ParamTypeML.Int,vtype.GetHashCode(),0)
                    ,new QueryParamML(ParamTypeML.String,zoho_id,0)});

                if (!ABConvert.IsEmptyDataSet(_Dataset))
                {
                    return ABConvert.ToString(_Dataset.Tables[0].Rows[0]["ab_id"]);
                }

                // Without with_create, a missing link yields an empty string, so callers must
                // treat empty as not found.
                if (!with_create)
                {
                    return string.Empty;
                }

                if (vtype == ABGeneral.AbMenuMaster.AbMasterCashbank)
                {
                    return CreateCustomerVendor(apiData, vtype, zoho_id);
                }
                else if (vtype == ABGeneral.AbMenuMaster.AbMasterItem)
                {
                    return CreateItem(apiData, vtype, zoho_id);
                }
                else if (vtype == ABGeneral.AbMenuMaster.AbMasterLedger)
                {
                    return CreateLedger(apiData, vtype, zoho_id, zoho_name, Ltype);
                }
                // Any other master type returns an empty string, even when with_create is true.
                return string.Empty;                
            }

            private string CreateLedger(APIExtendedData apiData , ABGeneral.AbMenuMaster vtype, string zoho_id, string zoho_name, string Ltype)
            {
                string ab_id = FABImportService.GetID(apiData, vtype, zoho_name);
                // When the name already resolves, no new ledger is saved, and AddMapping is called
                // with the existing id.
                if (!string.IsNullOrWhiteSpace(ab_id))
                {
                    AddMapping(apiData, ab_id, ABConvert.ToString(zoho_id), vtype);
                    return ab_id;
                }
                

                ABGeneral.AbILedgerInformation _AbIObject = new ABGeneral.AbILedgerInformation();
                // The id is generated before saving so that the same value can be passed to
                // AddMapping and returned.
                ab_id = Guid.NewGuid().ToString();
                _AbIObject.id = ab_id;
                _AbIObject.name = zoho_name;
                _AbIObject.code_config = new ABGeneral.ABMasterCodeConfig();
                _AbIObject.inactive = false;
                // Ltype picks the parent group code, and any value other than "SP" or "CB" leaves
                // under_ledger_group_id unset.
                if (Ltype == "SP")
                {
                    _AbIObject.under_ledger_group_id = FABImportService.GetID(apiData, AbMenuMaster.AbMasterLedgerGroup, "31100000");
                }
                else if (Ltype == "CB")
                {
                    _AbIObject.under_ledger_group_id = FABImportService.GetID(apiData, AbMenuMaster.AbMasterLedgerGroup, "23100000");
                }
                ABGeneral.ABServiceRetObject _RetObject = FABDataService.SaveUpdate_Ledger(apiData, true, _AbIObject);
                if (_RetObject != null && _RetObject.ReturnCode == APIReturnCode.OK)
                {
                    AddMapping(apiData, ab_id, ABConvert.ToString(zoho_id), vtype);
                    return ab_id;
                }
                // A null result or any ReturnCode other than OK skips AddMapping and returns an
                // empty string.
                return string.Empty;                
            }

        }
        
    }
}
