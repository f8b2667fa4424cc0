using System;
using System.Collections.Generic;
using ABGeneral;

namespace ABServer
{
    internal static partial class ABOtherCompanyInteration
    {
        internal partial class Zoho
        {
            /// <summary>The Zoho organisation and the token of the calls of this instance.</summary>
            private string m_organization_id = string.Empty;
            private string m_AuthToken = string.Empty;

            /// <summary>
            /// Links a local record to its Zoho record (con_zoho_mapping), so a later import finds it
            /// through GetFentemexIDForZohoID instead of making it again.
            /// </summary>
            private void AddMapping(APIExtendedData apiData, string ab_id, string zoho_id, AbMenuMaster vtype)
            {
                if (!AbValidateData.IsValidGUID(ab_id) || string.IsNullOrWhiteSpace(zoho_id)) return;
                DataAccess.SetData(apiData, new List<SetDataInfo> {
                    FABDataService.MiscSet(DatabaseType.Online, "delete from con_zoho_mapping where company_id = @1 and vtype = @2 and zoho_id = @3",
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Int, vtype.GetHashCode()), new QueryParamML(ParamTypeML.String, zoho_id)),
                    FABDataService.MiscSet(DatabaseType.Online, "insert into con_zoho_mapping (id, updated_at, enterprise_id, company_id, vtype, ab_id, zoho_id) values (@1, @2, @3, @4, @5, @6, @7)",
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()), new QueryParamML(ParamTypeML.DateTime, DateTime.Now), new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Int, vtype.GetHashCode()), new QueryParamML(ParamTypeML.Guid, ab_id),
                        new QueryParamML(ParamTypeML.String, zoho_id, 100)) });
            }
        }
    }
}
