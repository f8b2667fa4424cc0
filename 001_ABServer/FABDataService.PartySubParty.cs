using System;
using System.Data;
using ABGeneral;

namespace ABServer
{
    internal static partial class FABDataService
    {
        /// <summary>
        /// A party as the posting tables store it. A sub-party posts under the party it is under:
        /// party_id holds that party and sub_party_id the sub-party itself (the outstanding filters
        /// read tm.party_id = under_party_id and tm.sub_party_id = the sub-party). Any other party
        /// has no sub-party.
        /// </summary>
        internal class PartySubParty
        {
            internal string party_id = string.Empty;
            internal string sub_party_id = string.Empty;

            internal PartySubParty(APIExtendedData apiData, string id)
            {
                party_id = id ?? string.Empty;
                if (ABConvert.ToGuid(id) == Guid.Empty)
                {
                    return;
                }

                string errorString = string.Empty;
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayParty, out errorString,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, id));
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return;
                }

                DataRow dr = ds.Tables[0].Rows[0];
                if (ABConvert.ToBool(dr["is_subparty"]) && ABConvert.ToGuid(dr["under_party_id"]) != Guid.Empty)
                {
                    party_id = ABConvert.ToGuid(dr["under_party_id"]).ToString();
                    sub_party_id = id;
                }
            }
        }
    }
}
