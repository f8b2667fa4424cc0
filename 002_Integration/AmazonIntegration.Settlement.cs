using System.Collections.Generic;
using System.Data;

namespace Integration
{
    public static partial class AmazonIntegration
    {
        /// <summary>
        /// The per-order lines of a settlement file the user uploaded (no generated report id):
        /// null when the file has no settlement header row.
        /// </summary>
        public static List<amazon_generate_settlement_response_detail> GetSettlementInfo(DataTable dt, string from_date, string to_date, string date_format)
        {
            amazon_generate_settlement_response settlement = GetSettlementInfo(dt, from_date, to_date, "", date_format);
            return settlement == null ? null : settlement.detail;
        }
    }
}
