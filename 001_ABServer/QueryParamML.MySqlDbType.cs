using ABGeneral;
using MySql.Data.MySqlClient;

namespace ABServer
{
    internal partial class QueryParamML
    {
        /// <summary>
        /// The form ABDataService.ItemSpecifications.cs calls with a MySqlDbType in the third place. The parameter's
        /// type is its ParamTypeML, as for every other parameter (the callers pass
        /// MySqlDbType.Decimal for Guid, text and date values alike), and it has no length cut.
        /// </summary>
        internal QueryParamML(ParamTypeML paramType, object paramValue, MySqlDbType dbType)
            : this(paramType, paramValue, 0)
        {
        }
    }
}
