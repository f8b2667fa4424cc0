/*
 * Holds admin helper queries. GetAuthorizedObjectForUser always returns null as written, because
 * p_output starts as null and the guard returns null for it.
 */
using System.Data;
using ABGeneral;
using System;
using System.Linq;
using System.Security.Cryptography;

namespace ABServer
{
    static class AdminUtilityFunc
    {
        #region Utility

        internal static DataSet GetAuthorizedObjectForUser(APIExtendedData apiData, string userID)
        {
            DataSet p_output = null;

            if (p_output == null || p_output.Tables.Count <= 0) return null;

            return p_output;
        }




        #endregion
    }
}
